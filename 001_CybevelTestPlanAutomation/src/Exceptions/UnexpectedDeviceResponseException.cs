/*
 * Holds only a message and an inner exception. It is a different type from the
 * Cybevel.Hardware.Exceptions one, which takes a device and is thrown by RLMExtensions.
 */
using System;

namespace Cybevel.TestPlanAutomation.Exceptions
{
    public class UnexpectedDeviceResponseException : Exception
    {
        public UnexpectedDeviceResponseException()
        {
        }

        public UnexpectedDeviceResponseException(string message)
            : base(message)
        {
        }

        public UnexpectedDeviceResponseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
