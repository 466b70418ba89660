// Stand-in for the PTM instrument of the maker's instrument library: a simulated polarity meter.
using Cybevel.Hardware.Devices.Polarity;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// A simulated polarity meter that maps fibers as <see cref="FiberMapping"/> says.
    /// </summary>
    public class SimulatedPTM : SimulatedDevice, IPTM
    {
        public SimulatedPTM(string address, string serialNumber, int numberOfChannels, Version firmwareVersion)
            : base("PTM", serialNumber, address, firmwareVersion)
        {
            NumberOfChannels = numberOfChannels;
        }

        public int NumberOfChannels { get; }

        /// <summary>
        /// Which detector each fiber reaches and how often mapping fails.
        /// </summary>
        public SimulatedFiberMapping FiberMapping { get; } = new SimulatedFiberMapping();

        public Task<IReadOnlyList<int?>> MapPolarityAsync(int numberOfFibers, CancellationToken cancellationToken)
        {
            return Answer<IReadOnlyList<int?>>(() => FiberMapping.Map(Name, 0, numberOfFibers), cancellationToken);
        }

        public Task TurnOnVFLModeAsync(int channel, CancellationToken cancellationToken)
        {
            return Run(() => Require(channel >= 1 && channel <= NumberOfChannels, $"{Name} has no channel {channel}."), cancellationToken);
        }

        public Task TurnOffLaserAsync(CancellationToken cancellationToken) => Run(() => { }, cancellationToken);
    }
}
