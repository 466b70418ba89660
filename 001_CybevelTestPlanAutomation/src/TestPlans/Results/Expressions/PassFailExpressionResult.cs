using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Expressions
{
    /// <summary>
    /// Represents the result of evaluating a <see cref="PassFailExpression"/>
    /// </summary>
    public class PassFailExpressionResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PassFailExpressionResult"/> class
        /// </summary>
        /// <param name="passFailExpression">The expression that was tested.</param>
        /// <param name="passedResult">Indicates whether the expression passed.</param>
        public PassFailExpressionResult(PassFailExpression passFailExpression, bool passedResult)
        {          
            // Holds the original expression, not the text with values substituted.
            this.PassFailExpression = passFailExpression;
            this.Passed = passedResult;
        }

        /// <summary>
        /// The expression that was tested.
        /// </summary>
        public PassFailExpression PassFailExpression { get; private set; }
        
        /// <summary>
        /// A value indicating whether the expression passed.
        /// </summary>
        public bool Passed { get; private set; }
    }
}
