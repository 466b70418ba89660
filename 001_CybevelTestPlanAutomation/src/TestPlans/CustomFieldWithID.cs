/*
 * Remaps the inherited JSON keys so IsMandatory reads "required" and Name reads "name", and adds
 * an integer ID.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class CustomFieldWithID : CustomField
    {
        [JsonPropertyName("required")]
        public override bool IsMandatory { get; set; }

        public int ID { get; set; }

        [JsonPropertyName("name")]
        public override string Name { get; set; }
    }
}
