/*
 * Public exception that carries only a message and an optional inner exception through the three
 * standard constructors; callers tell it apart by type alone.
 */
using System;

namespace Cybevel.TestPlanAutomation.Exceptions
{
    public class CannotCreateMS12001TestException : Exception
    {
        public CannotCreateMS12001TestException()
        {
        }

        public CannotCreateMS12001TestException(string message)
            : base(message)
        {
        }

        public CannotCreateMS12001TestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
