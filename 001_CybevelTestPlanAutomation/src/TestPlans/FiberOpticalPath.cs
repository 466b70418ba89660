/*
 * Describes one optical path as a detector number, a list of switch and channel pairs and two
 * optional lengths, all under short JSON keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class FiberOpticalPath
    {
        [JsonPropertyName("det")]
        public int Detector { get; set; }

        [JsonPropertyName("s")]
        public List<SwitchAndChannelPair> Switches { get; set; }

        [JsonPropertyName("TJaLen")]
        public double? TJ1Length { get; set; }

        [JsonPropertyName("TJbLen")]
        public double? TJ2Length { get; set; }
    }
}
