// Stand-in for Cybevel.Hardware.Services.HardwareDetectionService of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Finds the instruments of this computer. The stand-in has no instrument drivers: it needs
    /// no VISA driver and finds no instrument; <see cref="SimulatedHardwareDetectionService"/>
    /// finds simulated ones.
    /// </summary>
    public class HardwareDetectionService : IHardwareDetectionService
    {
        /// <summary>
        /// Always true: no VISA driver is needed.
        /// </summary>
        public bool CanDetectUSBDevices => true;

        /// <summary>
        /// Nothing to look for: no VISA driver is needed.
        /// </summary>
        public void CheckForVISA()
        {
        }

        /// <summary>
        /// No instrument, whatever the connection types.
        /// </summary>
        public virtual Task<List<IDevice>> DetectHardwareAsync(EConnectionTypesToDetect connectionTypes) => Task.FromResult(new List<IDevice>());
    }
}
