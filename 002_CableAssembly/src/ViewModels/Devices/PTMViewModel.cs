using Cybevel.Hardware.Devices.Polarity;

namespace CableAssembly.ViewModels.Devices
{
    /// <summary>
    /// PTM View Model
    /// </summary>
    internal class PTMViewModel : DeviceViewModel
    {
        /// <summary>
        /// Kept as the typed interface to reach the polarity-specific members.
        /// </summary>
        private readonly IPTM ptm;

        /// <summary>
        /// Initializes a new instance of the <see cref="PTMViewModel"/> class.
        /// </summary>
        /// <param name="ptm">The ptm.</param>
        public PTMViewModel(IPTM ptm) : base(ptm)
        {
            this.ptm = ptm;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber => ptm.SerialNumber;

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address => ptm.Address;
    }
}
