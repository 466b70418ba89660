/*
 * Named polarity with a mapping; DarkFibers, read from "darkChannels", is matched by
 * TestPlanProcessor against fiber number minus one.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class Polarity
    {
        public string Name { get; set; }
        public List<int> Mapping { get; set; }
        [JsonPropertyName("darkChannels")]
        public List<int> DarkFibers { get; set; }
    }
}
