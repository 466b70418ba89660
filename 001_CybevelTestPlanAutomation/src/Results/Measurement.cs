/*
 * Stores one numeric reading as a type and value pair.
 */
using Cybevel.TestPlanAutomation.Converters;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class Measurement
    {
        /// <summary>
        /// The custom converter sets the enum's JSON form instead of System.Text.Json's default
        /// numeric encoding.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(JSONResultMeasurementTypeConverter))]
        public EResultMeasurementType Type { get; set; }

        [JsonPropertyName("value")]
        public double Value { get; set; }
    }
}
