// Stand-in for the RD-SP instrument of the maker's instrument library: a simulated camera that makes an RLM an RD-SP.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// A simulated RD-SP made of a camera and an RLM: an RD-P over the RLM (see
    /// <see cref="SimulatedRDP"/>) that measures IL and RL through it, so its readings are the
    /// RLM's.
    /// </summary>
    public class SimulatedCompositeRDSP : SimulatedRDP, IRDSP
    {
        private readonly IRLM rlm;

        /// <param name="rlm">The RLM that lights the fibers and measures.</param>
        /// <param name="serialNumber">The camera's serial number.</param>
        public SimulatedCompositeRDSP(IRLM rlm, string serialNumber)
            : base("RD-SP", rlm, serialNumber)
        {
            this.rlm = rlm;
        }

        public FiberInfo Fiber => rlm.Fiber;

        public int NumberOfOutputs => rlm.NumberOfOutputs;

        public List<int> Wavelengths => rlm.Wavelengths;

        public IReadOnlyList<Detector> Detectors => rlm.Detectors;

        public IReadOnlyList<DeviceSwitch> Switches => rlm.Switches;

        public IReadOnlyList<ERLMode> SupportedRLModes => rlm.SupportedRLModes;

        public IReadOnlyList<ELengthMode> SupportedLengthModes => rlm.SupportedLengthModes;

        public bool SupportsILResolution => rlm.SupportsILResolution;

        public bool RequiresILReferenceSave => rlm.RequiresILReferenceSave;

        public bool GetOutputMappingDataCollected(int cableIndex, int fiberNumber) => Read(() => Session.IsCollected(cableIndex, fiberNumber));

        public Task ChangeMultipleSwitchesChannelsAsync(List<DeviceSwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken)
        {
            return rlm.ChangeMultipleSwitchesChannelsAsync(switchAndChannelPairs, cancellationToken);
        }

        public Task TurnOnLaserAsync(int wavelength, CancellationToken cancellationToken = default) => rlm.TurnOnLaserAsync(wavelength, cancellationToken);

        public Task SetLengthModeAsync(ELengthMode lengthMode, CancellationToken cancellationToken) => rlm.SetLengthModeAsync(lengthMode, cancellationToken);

        public Task SetRLModeAsync(ERLMode rlMode, CancellationToken cancellationToken) => rlm.SetRLModeAsync(rlMode, cancellationToken);

        public Task SetILResolutionAsync(EResolution resolution, CancellationToken cancellationToken) => rlm.SetILResolutionAsync(resolution, cancellationToken);

        public Task<double> ReadILAsync(int detector, int wavelength, CancellationToken cancellationToken) => rlm.ReadILAsync(detector, wavelength, cancellationToken);

        public Task<double> ReferenceILAsync(int detector, int wavelength, bool storeReference, CancellationToken cancellationToken)
        {
            return rlm.ReferenceILAsync(detector, wavelength, storeReference, cancellationToken);
        }

        public Task SaveILReferencesAsync(CancellationToken cancellationToken) => rlm.SaveILReferencesAsync(cancellationToken);

        public Task<double> GetRLReferenceAsync(CancellationToken cancellationToken) => rlm.GetRLReferenceAsync(cancellationToken);

        public Task SetRLReferenceAsync(double reference, CancellationToken cancellationToken) => rlm.SetRLReferenceAsync(reference, cancellationToken);

        public Task<double> ReferenceRLAsync(CancellationToken cancellationToken) => rlm.ReferenceRLAsync(cancellationToken);

        public Task<RLReading> ReadRLAsync(int wavelength, CancellationToken cancellationToken) => rlm.ReadRLAsync(wavelength, cancellationToken);

        public Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, CancellationToken cancellationToken) => rlm.ReadRLAsync(wavelength, tj1Length, cancellationToken);

        public Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, double tj2Length, CancellationToken cancellationToken)
        {
            return rlm.ReadRLAsync(wavelength, tj1Length, tj2Length, cancellationToken);
        }
    }
}
