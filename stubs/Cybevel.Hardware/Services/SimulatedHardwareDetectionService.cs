// Stand-in for Cybevel.Hardware.Services.SimulatedHardwareDetectionService of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Hardware detection that finds the instruments it is given, for running without
    /// hardware. Each detection returns the same instances, whatever the connection types.
    /// </summary>
    public class SimulatedHardwareDetectionService : HardwareDetectionService
    {
        private readonly Lock gate = new Lock();

        private List<IDevice> devices = [];

        /// <summary>
        /// Sets the instruments that detection finds from now on.
        /// </summary>
        public void ConfigureDevices(List<IDevice> devices)
        {
            lock (gate)
            {
                this.devices = devices.ToList();
            }
        }

        public override Task<List<IDevice>> DetectHardwareAsync(EConnectionTypesToDetect connectionTypes)
        {
            lock (gate)
            {
                return Task.FromResult(devices.ToList());
            }
        }
    }
}
