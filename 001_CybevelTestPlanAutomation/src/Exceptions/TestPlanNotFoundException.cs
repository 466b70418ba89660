/*
 * Public Exception subclass whose parameterless, message and message-plus-inner constructors each
 * pass straight to the base class.
 */
using System;

namespace Cybevel.TestPlanAutomation.Exceptions
{
    public class TestPlanNotFoundException : Exception
    {
        public TestPlanNotFoundException()
        {
        }

        public TestPlanNotFoundException(string message)
            : base(message)
        {
        }

        public TestPlanNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
