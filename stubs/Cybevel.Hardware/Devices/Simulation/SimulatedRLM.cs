// Stand-in for the RLM instruments of the maker's instrument library: a simulated IL/RL meter.
using System.Globalization;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// A simulated IL/RL meter. Each reading is a random value within its configured range (dB,
    /// DUT length in m); RL total combines the RL at both ends. Detectors, wavelengths, switch
    /// channels and length modes it lacks are rejected. It keeps its RL reference (the MTJ1
    /// length), whether IL references await saving, and its DUT connector type, and answers
    /// the SCPI queries for the connector type (DUT:CON:TYPE) and for the RL reference with its
    /// peak height (REF:RL) from them. Resolution, RL mode and laser state do not change its
    /// readings.
    /// </summary>
    public class SimulatedRLM : SimulatedDevice, IRLM
    {
        private const string IllegalParameterReply = "-224,\"Illegal parameter value\"";

        private static readonly ValueRange referenceLengthRange = new ValueRange(1.9, 2.1);

        private static readonly ValueRange peakHeightRange = new ValueRange(-15.0, -14.0);

        private ValueRange ilRange = new ValueRange(0.1, 0.3);

        private ValueRange rlaRange = new ValueRange(55.0, 65.0);

        private readonly ValueRange rlbRange = new ValueRange(55.0, 65.0);

        private ValueRange lengthRange = new ValueRange(2.0, 3.0);

        private double rlReference = referenceLengthRange.Next();

        private double peakHeight = peakHeightRange.Next();

        private string connectorType = "upc";

        private bool ilReferencesUnsaved;

        /// <param name="switchChannels">Channels of switch 0 (the meter outputs), 1, 2 and so on.</param>
        public SimulatedRLM(string address, string serialNumber, List<int> wavelengths, int numberOfDetectors, List<int> switchChannels, Version firmwareVersion, EFiberType fiberType, ECoreSize coreSize, ERLMModel model)
            : base(model.ToString(), serialNumber, address, firmwareVersion)
        {
            Wavelengths = wavelengths;
            Detectors = Enumerable.Range(1, numberOfDetectors).Select(index => new Detector(index)).ToList();
            Switches = switchChannels.Select((numberOfChannels, index) => new DeviceSwitch(index, numberOfChannels)).ToList();
            Fiber = new FiberInfo(fiberType, coreSize);
        }

        public FiberInfo Fiber { get; }

        public int NumberOfOutputs => Switches.FirstOrDefault(deviceSwitch => deviceSwitch.Index == 0)?.NumberOfChannels ?? 1;

        public List<int> Wavelengths { get; }

        public IReadOnlyList<Detector> Detectors { get; }

        public IReadOnlyList<DeviceSwitch> Switches { get; }

        public IReadOnlyList<ERLMode> SupportedRLModes { get; } = [ERLMode.Fast, ERLMode.Standard];

        public IReadOnlyList<ELengthMode> SupportedLengthModes { get; } = [ELengthMode.Lt100M, ELengthMode.Lt500M, ELengthMode.Lt1500M, ELengthMode.Lt4000M];

        /// <summary>
        /// The simulated meter offers every IL resolution.
        /// </summary>
        public bool SupportsILResolution => true;

        public bool RequiresILReferenceSave => Read(() => ilReferencesUnsaved);

        public void ConfigureIL(double min, double max) => Update(() => ilRange = new ValueRange(min, max));

        public void ConfigureRLa(double min, double max) => Update(() => rlaRange = new ValueRange(min, max));

        public void ConfigureLength(double min, double max) => Update(() => lengthRange = new ValueRange(min, max));

        public Task ChangeMultipleSwitchesChannelsAsync(List<DeviceSwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken)
        {
            return Run(() =>
            {
                foreach (var pair in switchAndChannelPairs)
                {
                    // Without a switch 0 the meter has one output, which needs no switching.
                    int numberOfChannels = Switches.FirstOrDefault(deviceSwitch => deviceSwitch.Index == pair.SwitchIndex)?.NumberOfChannels ?? (pair.SwitchIndex == 0 ? 1 : 0);
                    Require(pair.Channel >= 1 && pair.Channel <= numberOfChannels, $"{Name} has no channel {pair.Channel} on switch {pair.SwitchIndex}.");
                }
            }, cancellationToken);
        }

        public Task TurnOnLaserAsync(int wavelength, CancellationToken cancellationToken = default) => Run(() => RequireWavelength(wavelength), cancellationToken);

        public Task TurnOffLaserAsync(CancellationToken cancellationToken) => Run(() => { }, cancellationToken);

        public Task SetLengthModeAsync(ELengthMode lengthMode, CancellationToken cancellationToken)
        {
            return Run(() => Require(SupportedLengthModes.Contains(lengthMode), $"{Name} does not support length mode {lengthMode}."), cancellationToken);
        }

        public Task SetRLModeAsync(ERLMode rlMode, CancellationToken cancellationToken) => Run(() => { }, cancellationToken);

        public Task SetILResolutionAsync(EResolution resolution, CancellationToken cancellationToken) => Run(() => { }, cancellationToken);

        public Task<double> ReadILAsync(int detector, int wavelength, CancellationToken cancellationToken) => Answer(() => MeasureIL(detector, wavelength), cancellationToken);

        public Task<double> ReferenceILAsync(int detector, int wavelength, bool storeReference, CancellationToken cancellationToken)
        {
            return Answer(() =>
            {
                double reference = MeasureIL(detector, wavelength);
                ilReferencesUnsaved |= storeReference;
                return reference;
            }, cancellationToken);
        }

        public Task SaveILReferencesAsync(CancellationToken cancellationToken) => Run(() => ilReferencesUnsaved = false, cancellationToken);

        public Task<double> GetRLReferenceAsync(CancellationToken cancellationToken) => Answer(() => rlReference, cancellationToken);

        public Task SetRLReferenceAsync(double reference, CancellationToken cancellationToken) => Run(() => rlReference = reference, cancellationToken);

        public Task<double> ReferenceRLAsync(CancellationToken cancellationToken) => Answer(MeasureRLReference, cancellationToken);

        public Task<RLReading> ReadRLAsync(int wavelength, CancellationToken cancellationToken) => Answer(() => MeasureRL(wavelength), cancellationToken);

        /// <remarks>The simulated readings do not depend on the jumper lengths.</remarks>
        public Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, CancellationToken cancellationToken) => ReadRLAsync(wavelength, cancellationToken);

        /// <remarks>The simulated readings do not depend on the jumper lengths.</remarks>
        public Task<RLReading> ReadRLAsync(int wavelength, double tj1Length, double tj2Length, CancellationToken cancellationToken) => ReadRLAsync(wavelength, cancellationToken);

        /// <summary>
        /// Answers a line of ';'-separated SCPI commands; the replies of its queries are joined
        /// with ';'. REF:RL measures the RL reference; "REF:RL? &lt;wavelength&gt;" replies
        /// "length,peak height" and "REF:RL?" the length; "REF:RL length,peak height,wavelength"
        /// sets both.
        /// </summary>
        protected override string AnswerQuery(string command)
        {
            var replies = new List<string>();
            foreach (var instruction in command.Trim().Split(';'))
            {
                var words = instruction.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1].Trim() : "";
                string[] values = argument.Split(',');
                switch (words[0].ToUpperInvariant())
                {
                    case "*OPC":
                        break;
                    case "DUT:CON:TYPE?":
                        replies.Add(connectorType);
                        break;
                    case "DUT:CON:TYPE" when argument is "upc" or "apc":
                        connectorType = argument;
                        break;
                    case "REF:RL" when argument.Length == 0:
                        MeasureRLReference();
                        break;
                    case "REF:RL" when values.Length == 3 && TryParse(values[0], out double length) && TryParse(values[1], out double height):
                        rlReference = length;
                        peakHeight = height;
                        break;
                    case "REF:RL?":
                        replies.Add(argument.Length == 0 ? Format(rlReference) : $"{Format(rlReference)},{Format(peakHeight)}");
                        break;
                    case "DUT:CON:TYPE":
                    case "REF:RL":
                        return IllegalParameterReply;
                    default:
                        return UndefinedHeaderReply;
                }
            }

            return string.Join(";", replies);
        }

        private static bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        private static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);

        private void RequireWavelength(int wavelength) => Require(Wavelengths.Contains(wavelength), $"{Name} has no {wavelength} nm source.");

        private double MeasureIL(int detector, int wavelength)
        {
            Require(Detectors.Any(candidate => candidate.Index == detector), $"{Name} has no detector {detector}.");
            RequireWavelength(wavelength);
            return ilRange.Next();
        }

        private RLReading MeasureRL(int wavelength)
        {
            RequireWavelength(wavelength);
            double rla = rlaRange.Next();
            double rlb = rlbRange.Next();
            // The reflections at both ends add up as powers.
            double rlTotal = -10 * Math.Log10(Math.Pow(10, -rla / 10) + Math.Pow(10, -rlb / 10));
            return new RLReading(ReadingValue.FromDouble(rla), ReadingValue.FromDouble(rlb), ReadingValue.FromDouble(rlTotal), lengthRange.Next());
        }

        private double MeasureRLReference()
        {
            rlReference = referenceLengthRange.Next();
            peakHeight = peakHeightRange.Next();
            return rlReference;
        }
    }
}
