// Stand-in for the RD-P instrument of the maker's instrument library: a simulated camera that maps polarity over a meter.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Source;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// A simulated RD-P: a camera that watches the outputs while its meter, its only subdevice
    /// (an RLM or a PTM), lights the fibers. It has the camera's serial number and the meter's
    /// address and firmware. The meter stays an instrument of its own: the RD-P initializes it
    /// when needed, never disposes of it, and passes timeout, interaction mode, queries and
    /// laser-off on to it. Collected fibers map as <see cref="FiberMapping"/> says (see
    /// <see cref="PolarityMappingSession"/>); mapping mode, sensitivity and loss compensation do
    /// not change the result.
    /// </summary>
    public class SimulatedRDP : SimulatedDevice, IRDP
    {
        /// <summary>
        /// The red laser of a PTM's visual fault locator, in nm.
        /// </summary>
        private const int VisualFaultLocatorWavelength = 650;

        private protected PolarityMappingSession Session { get; } = new PolarityMappingSession();

        /// <param name="meter">The RLM or PTM that lights the fibers.</param>
        /// <param name="serialNumber">The camera's serial number.</param>
        public SimulatedRDP(IDevice meter, string serialNumber)
            : this("RD-P", meter, serialNumber)
        {
        }

        protected SimulatedRDP(string name, IDevice meter, string serialNumber)
            : base(name, serialNumber, meter.Address, meter.FirmwareVersion)
        {
            Subdevices = [meter];
        }

        public IReadOnlyList<IDevice> Subdevices { get; }

        /// <summary>
        /// The RLM's first wavelength, or the PTM's visual fault locator.
        /// </summary>
        public int Wavelength => Subdevices[0] is IRLM rlm ? rlm.Wavelengths[0] : VisualFaultLocatorWavelength;

        /// <summary>
        /// The channels of the RLM's first switch behind its outputs (else its outputs), or the
        /// PTM's channels.
        /// </summary>
        public int NumberOfChannels => Subdevices[0] switch
        {
            IRLM rlm => rlm.Switches.FirstOrDefault(deviceSwitch => deviceSwitch.Index != 0)?.NumberOfChannels ?? rlm.NumberOfOutputs,
            IPTM ptm => ptm.NumberOfChannels,
            _ => 0
        };

        /// <summary>
        /// Which detector each fiber reaches and how often mapping fails.
        /// </summary>
        public SimulatedFiberMapping FiberMapping { get; } = new SimulatedFiberMapping();

        public override async Task InitializeAsync()
        {
            if (!Subdevices[0].IsInitialized)
            {
                await Subdevices[0].InitializeAsync();
            }

            await base.InitializeAsync();
        }

        public override void SetTimeout(ETimeout timeout) => Subdevices[0].SetTimeout(timeout);

        public override Task SetInteractionModeAsync(EInteractionMode interactionMode, CancellationToken cancellationToken = default)
        {
            return Subdevices[0].SetInteractionModeAsync(interactionMode, cancellationToken);
        }

        public override Task<string> QueryAsync(string command, CancellationToken cancellationToken = default) => Subdevices[0].QueryAsync(command, cancellationToken);

        public Task TurnOffLaserAsync(CancellationToken cancellationToken) => ((ILightSource)Subdevices[0]).TurnOffLaserAsync(cancellationToken);

        public void SetMappingMode(EMappingMode mappingMode)
        {
        }

        public void SetMappingSensitivity(EMappingSensitivity sensitivity)
        {
        }

        public Task SetLossCompensationAsync(double lossCompensation) => Run(() => { }, CancellationToken.None);

        public Task StartMappingPolarityAsync(IEnumerable<CableInformation> cables) => Run(() => Session.Start(cables), CancellationToken.None);

        public Task EndMappingPolarityAsync() => Run(Session.End, CancellationToken.None);

        public bool GetMappingInProgress() => Read(() => Session.InProgress);

        public Task CollectOutputMappingDataAsync(int cableIndex, int fiberNumber, CancellationToken cancellationToken)
        {
            return Run(() => Session.Collect(Name, cableIndex, fiberNumber), cancellationToken);
        }

        /// <remarks>The simulated mapping does not look at the expected mapping.</remarks>
        public IReadOnlyList<int?> ProcessMappingData(int cableIndex, IEnumerable<int?> expectedMapping)
        {
            return Read(() => Session.Process(Name, cableIndex, FiberMapping));
        }

        public void ClearOutputMappingData() => Update(Session.Clear);

        public Task<IReadOnlyList<int?>> MapPolarityAsync(int numberOfFibers, CancellationToken cancellationToken)
        {
            return Answer<IReadOnlyList<int?>>(() => FiberMapping.Map(Name, 0, numberOfFibers), cancellationToken);
        }

        /// <summary>
        /// A PTM lights its own visual fault locator; over an RLM the channel only has to exist.
        /// </summary>
        public Task TurnOnVFLModeAsync(int channel, CancellationToken cancellationToken)
        {
            if (Subdevices[0] is IPTM ptm)
            {
                return ptm.TurnOnVFLModeAsync(channel, cancellationToken);
            }

            return Run(() => Require(channel >= 1 && channel <= NumberOfChannels, $"{Name} has no channel {channel}."), cancellationToken);
        }

        /// <summary>
        /// Leaves the meter as it is.
        /// </summary>
        public void Uninitialize(bool disposing) => Dispose();

        /// <inheritdoc cref="Uninitialize(bool)"/>
        public void Dispose(bool disposing) => Dispose();
    }
}
