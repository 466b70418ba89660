/*
 * Data element pairing a type string with an expression string.
 */
namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Raw
{
    internal class Expression : ITestElement
    {
        public string Type { get; set; }
        public string Expr { get; set; }
    }
}
