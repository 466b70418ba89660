// Stand-in for the RD-SP instrument of the maker's instrument library: a simulated IL/RL meter that also maps polarity.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// A simulated RD-SP: a <see cref="SimulatedRLM"/> that also maps polarity. It is its own
    /// first subdevice and maps at its first wavelength over its first switch behind the
    /// outputs. Each collected fiber reaches the detector <see cref="FiberMapping"/> gives for its
    /// assembly position (see <see cref="PolarityMappingSession"/>). Mapping mode, sensitivity
    /// and loss compensation do not change the result.
    /// </summary>
    public class SimulatedRDSP : SimulatedRLM, IRDSP
    {
        private readonly PolarityMappingSession session = new PolarityMappingSession();

        /// <inheritdoc cref="SimulatedRLM(string, string, List{int}, int, List{int}, Version, EFiberType, ECoreSize, ERLMModel)"/>
        public SimulatedRDSP(string address, string serialNumber, List<int> wavelengths, int numberOfDetectors, List<int> switchChannels, Version firmwareVersion, EFiberType fiberType, ECoreSize coreSize, ERLMModel model)
            : base(address, serialNumber, wavelengths, numberOfDetectors, switchChannels, firmwareVersion, fiberType, coreSize, model)
        {
            Subdevices = [this];
        }

        public IReadOnlyList<IDevice> Subdevices { get; }

        public int Wavelength => Wavelengths[0];

        public int NumberOfChannels => Switches.FirstOrDefault(deviceSwitch => deviceSwitch.Index != 0)?.NumberOfChannels ?? NumberOfOutputs;

        /// <summary>
        /// Which detector each fiber reaches and how often mapping fails.
        /// </summary>
        public SimulatedFiberMapping FiberMapping { get; } = new SimulatedFiberMapping();

        public void SetMappingMode(EMappingMode mappingMode)
        {
        }

        public void SetMappingSensitivity(EMappingSensitivity sensitivity)
        {
        }

        public Task SetLossCompensationAsync(double lossCompensation) => Run(() => { }, CancellationToken.None);

        public Task StartMappingPolarityAsync(IEnumerable<CableInformation> cables) => Run(() => session.Start(cables), CancellationToken.None);

        public Task EndMappingPolarityAsync() => Run(session.End, CancellationToken.None);

        public bool GetMappingInProgress() => Read(() => session.InProgress);

        public Task CollectOutputMappingDataAsync(int cableIndex, int fiberNumber, CancellationToken cancellationToken)
        {
            return Run(() => session.Collect(Name, cableIndex, fiberNumber), cancellationToken);
        }

        public bool GetOutputMappingDataCollected(int cableIndex, int fiberNumber) => Read(() => session.IsCollected(cableIndex, fiberNumber));

        /// <remarks>The simulated mapping does not look at the expected mapping.</remarks>
        public IReadOnlyList<int?> ProcessMappingData(int cableIndex, IEnumerable<int?> expectedMapping)
        {
            return Read(() => session.Process(Name, cableIndex, FiberMapping));
        }

        public void ClearOutputMappingData() => Update(session.Clear);

        public Task<IReadOnlyList<int?>> MapPolarityAsync(int numberOfFibers, CancellationToken cancellationToken)
        {
            return Answer<IReadOnlyList<int?>>(() => FiberMapping.Map(Name, 0, numberOfFibers), cancellationToken);
        }

        public Task TurnOnVFLModeAsync(int channel, CancellationToken cancellationToken)
        {
            return Run(() => Require(channel >= 1 && channel <= NumberOfChannels, $"{Name} has no channel {channel}."), cancellationToken);
        }

        public void Uninitialize(bool disposing) => Dispose();

        public void Dispose(bool disposing) => Dispose();
    }
}
