/*
 * Pairs a field name, fixed at construction, with a value that starts as an empty string.
 */
namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class CustomFieldValue
    {
        public CustomFieldValue(string name)
        {
            Name = name;
            Value = string.Empty;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }
}
