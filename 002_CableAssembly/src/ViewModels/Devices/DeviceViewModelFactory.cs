/*
 * Wraps a hardware device in the view model that matches its interface. DeviceTemplateSelector can
 * then choose a template by the view model's type.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;

namespace CableAssembly.ViewModels.Devices
{
    /// <summary>
    /// Device View Model Factory
    /// </summary>
    internal class DeviceViewModelFactory
    {
        /// <summary>
        /// Creates the device view model.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public DeviceViewModel CreateDeviceViewModel(IDevice device)
        {
            // The interface tests run in order, so a device that implements several of these
            // interfaces gets the first match. A device that implements none of them becomes an
            // unknown-device view model.
            if (device is IRLM rlm)
            {
                return new RLMViewModel(rlm);
            }
            else if (device is IPTM ptm)
            {
                return new PTMViewModel(ptm);
            }
            else if (device is IOSX osx)
            {
                return new OSXViewModel(osx);
            }
            else
            {
                return new UnknownDeviceViewModel(device);
            }
        }
    }
}
