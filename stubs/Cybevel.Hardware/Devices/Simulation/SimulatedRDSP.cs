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
    /// assembly position (the fibers of the cables before it come first); a fiber not collected
    /// maps to null. Mapping mode, sensitivity and loss compensation do not change the result.
    /// </summary>
    public class SimulatedRDSP : SimulatedRLM, IRDSP
    {
        private readonly HashSet<(int CableIndex, int FiberNumber)> collectedFibers = [];

        private List<CableInformation> cables = [];

        private bool mappingInProgress;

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

        public Task StartMappingPolarityAsync(IEnumerable<CableInformation> cables)
        {
            return Run(() =>
            {
                this.cables = cables.ToList();
                collectedFibers.Clear();
                mappingInProgress = true;
            }, CancellationToken.None);
        }

        public Task EndMappingPolarityAsync()
        {
            return Run(() =>
            {
                collectedFibers.Clear();
                mappingInProgress = false;
            }, CancellationToken.None);
        }

        public bool GetMappingInProgress() => Read(() => mappingInProgress);

        public Task CollectOutputMappingDataAsync(int cableIndex, int fiberNumber, CancellationToken cancellationToken)
        {
            return Run(() =>
            {
                Require(fiberNumber >= 1 && fiberNumber <= GetCable(cableIndex).NumberOfFibers, $"Cable {cableIndex} has no fiber {fiberNumber}.");
                collectedFibers.Add((cableIndex, fiberNumber));
            }, cancellationToken);
        }

        public bool GetOutputMappingDataCollected(int cableIndex, int fiberNumber) => Read(() => collectedFibers.Contains((cableIndex, fiberNumber)));

        /// <remarks>The simulated mapping does not look at the expected mapping.</remarks>
        public IReadOnlyList<int?> ProcessMappingData(int cableIndex, IEnumerable<int?> expectedMapping)
        {
            return Read(() =>
            {
                int firstPosition = cables.Take(cableIndex - 1).Sum(cable => cable.NumberOfFibers);
                return FiberMapping.Map(Name, firstPosition, GetCable(cableIndex).NumberOfFibers)
                    .Select((detector, fiber) => collectedFibers.Contains((cableIndex, fiber + 1)) ? detector : null)
                    .ToList();
            });
        }

        public void ClearOutputMappingData() => Update(collectedFibers.Clear);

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

        /// <summary>
        /// A cable of the mapping session, by its index from 1.
        /// </summary>
        private CableInformation GetCable(int cableIndex)
        {
            Require(cableIndex >= 1 && cableIndex <= cables.Count, $"{Name} maps no cable {cableIndex}.");
            return cables[cableIndex - 1];
        }
    }
}
