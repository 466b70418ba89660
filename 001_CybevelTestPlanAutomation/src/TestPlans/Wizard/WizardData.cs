/*
 * Top-level wizard settings for a test plan, read from JSON with many renamed keys and several
 * custom converters. TestPlanProcessor reads Assembly, FibersPerCable, CablesPerAssembly and
 * RealTimeDisplayMode from it.
 */
using Cybevel.TestPlanAutomation.Converters;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class WizardData
    {
        public int Version { get; set; }
        public Assembly Assembly { get; set; }
        /// <summary>
        /// One flag per wavelength, each read from a "wavelength_" key with that number.
        /// </summary>
        [JsonPropertyName("wavelength_850")]
        public bool TestWavelength850 { get; set; }
        [JsonPropertyName("wavelength_1300")]
        public bool TestWavelength1300 { get; set; }
        [JsonPropertyName("wavelength_1310")]
        public bool TestWavelength1310 { get; set; }
        [JsonPropertyName("wavelength_1490")]
        public bool TestWavelength1490 { get; set; }
        [JsonPropertyName("wavelength_1550")]
        public bool TestWavelength1550 { get; set; }
        [JsonPropertyName("wavelength_1625")]
        public bool TestWavelength1625 { get; set; }
        public string AssemblyType { get; set; }
        public string AssemblyLength { get; set; }
        /// <summary>
        /// Their product is the assembly fiber count used by AddPolarityStructures. For example, 12
        /// fibers per cable and 2 cables give 24 fibers and two 12-fiber polarity cables named 1-12
        /// and 13-24.
        /// </summary>
        public int FibersPerCable { get; set; }
        public int CablesPerAssembly { get; set; }
        public Equipment Equipment { get; set; }
        /// <summary>
        /// Renamed: "allowableRetryCount" fills RetryLimit and "retryFailedChannels" fills
        /// RetryFailedChannelsOnly.
        /// </summary>
        [JsonPropertyName("allowableRetryCount")]
        public int RetryLimit { get; set; }
        [JsonPropertyName("retryFailedChannels")]
        public bool RetryFailedChannelsOnly { get; set; }
        public bool ShowDutLength { get; set; }
        public string SerialNumberScheme { get; set; }
        public bool AutoPrintBarcode { get; set; }
        public bool AutoIncrement { get; set; }
        [JsonPropertyName("cableAssemblyExportResult")]
        [JsonConverter(typeof(JSONExportResultsModeConverter))]
        public EExportResultsMode ExportResultsMode { get; set; }
        public List<CustomFieldWithID> CustomFields { get; set; }
        [JsonPropertyName("label")]
        public int? PrintLabelID { get; set; }
        /// <summary>
        /// Both export label IDs are strings read through JSONStringIntConverter.
        /// </summary>
        [JsonPropertyName("excelLabel")]
        [JsonConverter(typeof(JSONStringIntConverter))]
        public string ExportLabelID { get; set; }
        [JsonPropertyName("secondExcelLabel")]
        [JsonConverter(typeof(JSONStringIntConverter))]
        public string SecondExportLabelID { get; set; }
        [JsonPropertyName("ilComp")]
        public ILCompensationSettings ILCompensationSettings { get; set; }
        /// <summary>
        /// Copied onto each ILRL block whose first procedure has real-time measurements; other ILRL
        /// blocks get Disabled.
        /// </summary>
        [JsonPropertyName("realTimeDisplaySelection")]
        [JsonConverter(typeof(JSONRealTimeDisplayModeConverter))]
        public ERealTimeDisplayMode RealTimeDisplayMode { get; set; }
        public bool TrackDUTCount { get; set; }
        [JsonPropertyName("partialResults")]
        public bool PartialResultsEnabled { get; set; }
    }
}
