using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Finished status with cable and polarity results.
    /// </summary>
    public class FinishedStatusWithCableAndPolarityResults : FinishedStatusWithCableResults, IFinishedStatusWithPolarityResults
    {
        /// <summary>
        /// Finished status with cable and polarity results initializer.
        /// </summary>
        /// <param name="cableResults">Cable test results.</param>
        /// <param name="polarityResults">Polarity test results.</param>
        /// <param name="statusSource">Finished status source.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public FinishedStatusWithCableAndPolarityResults(IEnumerable<CableResult> cableResults, IEnumerable<PolarityCableResult> polarityResults, EFinishedStatusSource statusSource, IEnumerable<ETestBlockAction> availableActions)
            : base(cableResults, statusSource, availableActions)
        {
            PolarityResults = polarityResults.ToList();

            // Base Passed already covers the cable results; polarity failures can only turn it
            // false. An empty polarity list leaves it unchanged.
            Passed = Passed && PolarityResults.All(polarityResult => polarityResult.Passed);
        }

        /// <summary>
        /// Polarity test results.
        /// </summary>
        public IReadOnlyList<PolarityCableResult> PolarityResults { get; private set; }
    }
}
