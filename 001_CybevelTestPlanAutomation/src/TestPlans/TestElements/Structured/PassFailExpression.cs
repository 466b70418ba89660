/*
 * Holds one pass/fail expression as text; TestPlanProcessor drops those whose text contains the IL
 * measurement name.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    public class PassFailExpression
    {
        public PassFailExpression(string expression)
        {
            this.Expression = expression;
        }

        public string Expression { get; private set; }
    }
}
