/*
 * Equipment settings from the wizard JSON: MTJ modes and lengths, switch channels, detectors,
 * pauses, cable breaks and IL resolution. Several keys are renamed, for example "switch0" to
 * InternalSwitchChannels and "tj1" to MTJ1Mode.
 */
using System.Collections.Generic;
using Cybevel.Hardware.Devices.Power;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class Equipment
    {
        [JsonPropertyName("singleTestBlock")]
        public bool IsSingleTestBlock { get; set; }
        public string MTJConfiguration { get; set; }
        /// <summary>
        /// Kept as plain text here, unlike the ERLMode enum on TestProcedure.
        /// </summary>
        public string RLMode { get; set; }
        public bool Advanced { get; set; }
        [JsonPropertyName("tj1")]
        public EMTJMode MTJ1Mode { get; set; }
        [JsonPropertyName("tj2")]
        public EMTJMode MTJ2Mode { get; set; }
        public List<string> Fibers { get; set; }
        [JsonPropertyName("switch0")]
        public List<int> InternalSwitchChannels { get; set; }
        [JsonPropertyName("switch1")]
        public List<int> Switch1Channels { get; set; }
        /// <summary>
        /// Entries are nullable, unlike the other two switch lists, so the JSON may hold null
        /// channels here.
        /// </summary>
        [JsonPropertyName("switch2")]
        public List<int?> Switch2Channels { get; set; }
        [JsonPropertyName("tj1Length")]
        public List<double?> MTJ1Lengths { get; set; }
        [JsonPropertyName("tj2Length")]
        public List<double?> MTJ2Lengths { get; set; }
        public List<int> Detectors { get; set; }
        [JsonPropertyName("pauseBefore")]
        public List<bool> PausesBeforeFibers { get; set; }
        public List<string> PauseMessages { get; set; }
        [JsonPropertyName("breakCable")]
        public Dictionary<string, bool> FiberToCableBreakMap { get; set; }
        public bool UseSwitch1 { get; set; }
        public bool UseSwitch2 { get; set; }
        public bool ShowDetectors { get; set; }
        public bool FastFail { get; set; }
        public EResolution ILResolution { get; set; }
    }
}
