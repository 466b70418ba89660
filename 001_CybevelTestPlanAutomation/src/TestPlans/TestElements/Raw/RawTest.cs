/*
 * Data element carrying a type string, an integer WL and a fiber name.
 */
namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Raw
{
    internal class RawTest : ITestElement
    {
        public string Type { get; set; }
        public int WL { get; set; }
        public string Fiber { get; set; }
    }
}
