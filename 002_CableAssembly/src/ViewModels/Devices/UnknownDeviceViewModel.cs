using Cybevel.Hardware.Devices.General;

namespace CableAssembly.ViewModels.Devices
{
    /// <summary>
    /// Unknown Device View Model
    /// </summary>
    internal class UnknownDeviceViewModel : DeviceViewModel
    {
        /// <summary>
        /// The base class keeps its device private, so the reference is kept here as well to expose
        /// serial number and address.
        /// </summary>
        private readonly IDevice device;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownDeviceViewModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public UnknownDeviceViewModel(IDevice device) : base(device)
        {
            this.device = device;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber => device.SerialNumber;

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address => device.Address;
    }
}
