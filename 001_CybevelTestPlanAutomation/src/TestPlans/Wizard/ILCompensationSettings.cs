/*
 * IL compensation flags read from the wizard's "ilComp" object: "enable" sets Enabled and
 * "userInput" sets UseUserInputLength.
 */
using Cybevel.TestPlanAutomation.Converters;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class ILCompensationSettings
    {
        [JsonPropertyName("enable")]
        public bool Enabled { get; set; }
        [JsonPropertyName("userInput")]
        public bool UseUserInputLength { get; set; }
    }
}
