/*
 * Plain data element carrying a type string and a value string.
 */
namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Raw
{
    internal class CableBreak : ITestElement
    {
        public string Type { get; set;  }
        public string Value { get; set;  }
    }
}
