// Stand-in for Cybevel.Hardware.Exceptions.UnexpectedDeviceResponseException of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Exceptions
{
    /// <summary>
    /// An instrument replied with something other than what the command expects.
    /// </summary>
    public class UnexpectedDeviceResponseException : Exception
    {
        public UnexpectedDeviceResponseException(IDevice device, string message)
            : base(message)
        {
            Device = device;
        }

        /// <summary>
        /// The instrument that replied.
        /// </summary>
        public IDevice Device { get; }
    }
}
