/*
 * Holds a field's name and mandatory flag; both are virtual, so a subclass can remap their JSON
 * keys.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class CustomField
    {
        [JsonPropertyName("mandatory")]
        public virtual bool IsMandatory { get; set; }

        [JsonPropertyName("value")]
        public virtual string Name { get; set; }

        public bool AutoIncrement { get; set; }

        public bool AutoClear { get; set; }
    }
}
