/*
 * Defines the asynchronous contract for judging a set of reading results against a pass/fail
 * expression. The input length is an optional string that is null when the caller omits it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Task = System.Threading.Tasks.Task;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Expressions
{
    public interface IPassFailExpressionEvaluator
    {
        /// <summary>
        /// Evaluates a passFailExpression and returns the result.
        /// </summary>
        public Task<PassFailExpressionResult> EvaluateAsync(IEnumerable<IReadingResult> results, PassFailExpression passFailExpression, string inputLength = null);
    }
}
