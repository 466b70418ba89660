using Cybevel.Hardware.Devices.Switching;

namespace CableAssembly.ViewModels.Devices
{
    /// <summary>
    /// OSX View Model
    /// </summary>
    internal class OSXViewModel : DeviceViewModel
    {
        /// <summary>
        /// Kept as the typed interface to reach the switch-specific members.
        /// </summary>
        private readonly IOSX osx;

        /// <summary>
        /// Initializes a new instance of the <see cref="OSXViewModel"/> class.
        /// </summary>
        /// <param name="osx">The osx.</param>
        public OSXViewModel(IOSX osx) : base(osx)
        {
            this.osx = osx;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber => osx.SerialNumber;

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address => osx.Address;
    }
}
