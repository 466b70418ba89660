/*
 * Data element carrying a type string and a value string, with no behavior.
 */
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Raw
{
    internal class RawPrompt : ITestElement
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
