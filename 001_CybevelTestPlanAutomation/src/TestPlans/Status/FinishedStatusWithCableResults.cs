using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block finished status with included cable results.
    /// </summary>
    public class FinishedStatusWithCableResults : FinishedStatus, IFinishedStatusWithCableResults
    {
        /// <summary>
        /// Test block status with included cable results.
        /// </summary>
        /// <param name="cableResults">Cable test results.</param>
        /// <param name="statusSource">Finished status source.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public FinishedStatusWithCableResults(IEnumerable<CableResult> cableResults, EFinishedStatusSource statusSource, IEnumerable<ETestBlockAction> availableActions)
            : base(cableResults.All(cablePassFailResult => cablePassFailResult.Passed && cablePassFailResult.AdvancedSpecificationsPassed), statusSource, availableActions)
        {
            // The sequence is enumerated twice, here and in the base call, so it should not be
            // single-use.
            CableResults = cableResults.ToList();
        }

        /// <summary>
        /// Cable test results.
        /// </summary>
        public IReadOnlyList<CableResult> CableResults { get; private set; }
    }
}
