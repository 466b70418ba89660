/*
 * One procedure of a test specification, mapped from JSON with several renamed keys. "run" and
 * "reference" give the cable structures, and "fiberMap" and "referenceMap" map fiber names to
 * optical paths. TestPlanProcessor only reads and changes the first procedure of a block.
 */
using System.Collections.Generic;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestProcedure
    {
        public int ID { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        [JsonPropertyName("run")]
        public List<Cable> TestStructure { get; set; }
        [JsonPropertyName("reference")]
        public List<Cable> ReferenceStructure { get; set; }
        [JsonPropertyName("wavelengthMap")]
        public List<int> Wavelengths { get; set; }
        [JsonPropertyName("fiberMap")]
        public Dictionary<string, FiberOpticalPath> FiberToOpticalPathMap { get; set; }
        /// <summary>
        /// TestPlanProcessor adds a switch-index-2 pair here when the matching run path has one and
        /// this path lacks it.
        /// </summary>
        [JsonPropertyName("referenceMap")]
        public Dictionary<string, FiberOpticalPath> FiberToOpticalPathReferenceMap { get; set; }
        [JsonPropertyName("polarityMapping")]
        public List<int> PolarityMapping { get; set; }
        public bool ShowDUTLength { get; set; }
        public bool RetryFailedChannels { get; set; }
        public bool FastFail { get; set; }
        public int AllowableRetryCount { get; set; }
        public ERLMode RLMode { get; set; }
        [JsonPropertyName("results")]
        public EResultsDisplayMode ResultsDisplayMode { get; set; }
        [JsonPropertyName("realTimeDisplay")]
        public DisplaySettings RealTimeDisplaySettings { get; set; }
        /// <summary>
        /// Not renamed for JSON; TestPlanProcessor overwrites both polarity structures from the
        /// wizard's cable and fiber counts.
        /// </summary>
        public List<PolarityCable> DefaultPolarityStructure { get; set; }
        public List<PolarityCable> MultiCablePolarityStructure { get; set; }
        public bool TrackDUTCount { get; set; }
    }
}
