// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.IRLM of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.InsertionLoss;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.Source;
using Cybevel.Hardware.Devices.Switching;

namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// Insertion-loss and return-loss meter (RLM) with its detectors, outputs, switches and
    /// laser sources. It is also an IL meter that keeps its IL references, so that proxies of it
    /// can be cast to those interfaces.
    /// </summary>
    public interface IRLM : IFiberDevice, IInsertionLossMeter, IPowerMeterWithReferencePersistence, ILightSource
    {
        /// <summary>
        /// Number of meter outputs (switch 0); 1 means a single-output meter.
        /// </summary>
        int NumberOfOutputs { get; }

        /// <summary>
        /// Source wavelengths in nm.
        /// </summary>
        List<int> Wavelengths { get; }

        IReadOnlyList<Detector> Detectors { get; }

        /// <summary>
        /// The meter outputs (index 0) and the switches behind them (index 1 and up).
        /// </summary>
        IReadOnlyList<DeviceSwitch> Switches { get; }

        IReadOnlyList<ERLMode> SupportedRLModes { get; }

        IReadOnlyList<ELengthMode> SupportedLengthModes { get; }

        bool SupportsILResolution { get; }

        Task ChangeMultipleSwitchesChannelsAsync(List<DeviceSwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken);

        Task TurnOnLaserAsync(int wavelength, CancellationToken cancellationToken = default);

        Task SetLengthModeAsync(ELengthMode lengthMode, CancellationToken cancellationToken);

        Task SetRLModeAsync(ERLMode rlMode, CancellationToken cancellationToken);

        Task SetILResolutionAsync(EResolution resolution, CancellationToken cancellationToken);

        /// <summary>
        /// The MTJ1 (launch jumper) length stored as the RL reference, in m.
        /// </summary>
        Task<double> GetRLReferenceAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Stores an MTJ1 length, in m, as the RL reference.
        /// </summary>
        Task SetRLReferenceAsync(double reference, CancellationToken cancellationToken);

        /// <summary>
        /// Measures the MTJ1 length, stores it as the RL reference and returns it.
        /// </summary>
        Task<double> ReferenceRLAsync(CancellationToken cancellationToken);

        Task<RLReading> ReadRLAsync(int wavelength, CancellationToken cancellationToken);

        /// <summary>
        /// Reads RL with the given test jumper 1 length, in m.
        /// </summary>
        Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, CancellationToken cancellationToken);

        /// <summary>
        /// Reads RL with the given test jumper 1 and 2 lengths, in m.
        /// </summary>
        Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, double tj2Length, CancellationToken cancellationToken);
    }
}
