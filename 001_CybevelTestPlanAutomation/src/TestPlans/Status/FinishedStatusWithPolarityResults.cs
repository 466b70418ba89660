using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Finished status with polarity results.
    /// </summary>
    public class FinishedStatusWithPolarityResults : FinishedStatus, IFinishedStatusWithPolarityResults
    {
        /// <summary>
        /// Finished status with polarity results.
        /// </summary>
        /// <param name="polarityResults">Polarity test results.</param>
        /// <param name="statusSource">Finished status source.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public FinishedStatusWithPolarityResults(IEnumerable<PolarityCableResult> polarityResults, EFinishedStatusSource statusSource, IEnumerable<ETestBlockAction> availableActions)
            : base(polarityResults.All(polarityResult => polarityResult.Passed), statusSource, availableActions)
        {
            PolarityResults = polarityResults.ToList();
        }

        /// <summary>
        /// Polarity test results.
        /// </summary>
        public IReadOnlyList<PolarityCableResult> PolarityResults { get; private set; }
    }
}
