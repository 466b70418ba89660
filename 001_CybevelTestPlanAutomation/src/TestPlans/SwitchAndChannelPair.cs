/*
 * Pairs a switch index with a channel number under the JSON keys "sw" and "ch".
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class SwitchAndChannelPair
    {
        [JsonPropertyName("sw")]
        public int SwitchIndex { get; set; }

        [JsonPropertyName("ch")]
        public int Channel { get; set; }
    }
}
