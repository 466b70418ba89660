// Stand-in for Cybevel.Hardware.Services.IHardwareDetectionService of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Finds the instruments connected to this computer.
    /// </summary>
    public interface IHardwareDetectionService
    {
        /// <summary>
        /// Whether USB instruments can be found, which needs a VISA driver.
        /// </summary>
        bool CanDetectUSBDevices { get; }

        /// <summary>
        /// Looks again for a VISA driver; <see cref="CanDetectUSBDevices"/> tells the outcome.
        /// </summary>
        void CheckForVISA();

        /// <summary>
        /// The instruments found, not yet initialized when they are new.
        /// </summary>
        Task<List<IDevice>> DetectHardwareAsync(EConnectionTypesToDetect connectionTypes);
    }
}
