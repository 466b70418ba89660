using Cybevel.Hardware.Devices.ReturnLoss;

namespace CableAssembly.ViewModels.Devices
{
    /// <summary>
    /// RLM View Model
    /// </summary>
    internal class RLMViewModel : DeviceViewModel
    {
        /// <summary>
        /// Kept as the typed interface to reach the return-loss-specific members.
        /// </summary>
        private readonly IRLM rlm;

        /// <summary>
        /// Initializes a new instance of the <see cref="RLMViewModel"/> class.
        /// </summary>
        /// <param name="rlm">The RLM.</param>
        public RLMViewModel(IRLM rlm) : base (rlm)
        {
            this.rlm = rlm;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber => rlm.SerialNumber;

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address => rlm.Address;
    }
}
