/*
 * The result of checking one device against one test block: the device, whether it passed, and a
 * message explaining the outcome. Only the constructor sets these values.
 */
using Cybevel.Hardware.Devices.General;

namespace CableAssembly.Models
{
    internal class CanDeviceRunTestBlockDetails
    {
        public CanDeviceRunTestBlockDetails(IDevice device, bool deviceCanRunTestBlock, string details)
        {
            Device = device;
            DeviceCanRunTestBlock = deviceCanRunTestBlock;
            Details = details;
        }

        public IDevice Device { get; private set; }
        public bool DeviceCanRunTestBlock { get; private set; }
        public string Details { get; private set; }
    }
}
