/*
 * Assembly settings from the wizard JSON: core size, which IL and RL sides to test, polarity
 * options, thresholds, termination types and connectors. TestPlanProcessor reads the six IL/RL
 * flags, PolaritySequence and Polarity.DarkFibers.
 */
using System.Collections.Generic;
using Cybevel.TestPlanAutomation.Converters;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class Assembly
    {
        /// <summary>
        /// The attribute still applies to CableCoreSize despite the blank line after it.
        /// </summary>
        [JsonPropertyName("coreSize")]

        public ECableCoreSize CableCoreSize { get; set; }
        /// <summary>
        /// InsertionLossSideA and InsertionLossSideB decide whether IL tests stay on fibers of end
        /// type A and B. If all six IL/RL flags are false, the side A ILRL block is removed from
        /// the plan.
        /// </summary>
        public bool InsertionLossSideA { get; set; }
        public bool InsertionLossSideB { get; set; }
        public bool InsertionLossTotal { get; set; }
        public bool ReturnLossSideA { get; set; }
        public bool ReturnLossSideB { get; set; }
        public bool ReturnLossTotal { get; set; }
        public bool TestPolarity { get; set; }
        /// <summary>
        /// Read through a custom converter; only BeforeILRL and WithILRL cause the polarity and
        /// side A blocks to be grouped.
        /// </summary>
        [JsonConverter(typeof(JSONPolaritySequenceConveter))]
        public EPolaritySequence PolaritySequence { get; set; }
        [JsonPropertyName("referenceOrder")]
        public EReferenceOrderMode ReferenceOrderMode { get; set; }
        public Side SideA { get; set; }
        public Side SideB { get; set; }
        [JsonPropertyName("ilTotalList")]
        public List<double?> ILTotalThresholds { get; set; }
        [JsonPropertyName("ilEndA")]
        public double? ILEndAThreshold { get; set; }
        [JsonPropertyName("ilEndB")]
        public double? ILEndBThreshold { get; set; }
        [JsonPropertyName("ilTotal")]
        public double? ILTotalThreshold { get; set; }
        [JsonPropertyName("rlEndA")]
        public double? RLEndAThreshold { get; set; }
        [JsonPropertyName("rlEndB")]
        public double? RLEndBThreshold { get; set; }
        [JsonPropertyName("rlTotal")]
        public double? RLTotalThreshold { get; set; }
        [JsonConverter(typeof(JSONTerminationTypeConverter))]
        public ETerminationType? TerminationTypeEndA { get; set; }
        [JsonConverter(typeof(JSONTerminationTypeConverter))]
        public ETerminationType? TerminationTypeEndB { get; set; }
        public string ConnectorEndA { get; set; }
        public string ConnectorEndB { get; set; }
        public Polarity Polarity { get; set; }
    }
}
