/*
 * Public exception with only the base class's message and inner exception constructors; it adds no
 * fields or behaviour of its own.
 */
using System;

namespace Cybevel.TestPlanAutomation.Exceptions
{
    public class InvalidTestPlanException : Exception
    {
        public InvalidTestPlanException()
        {
        }

        public InvalidTestPlanException(string message)
            : base(message)
        {
        }

        public InvalidTestPlanException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
