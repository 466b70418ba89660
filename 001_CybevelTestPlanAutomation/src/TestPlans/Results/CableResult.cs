using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Cable measurement failure result.
    /// </summary>
    public class CableResult
    {
        /// <summary>
        /// Cable measurement failure result initializer.
        /// </summary>
        /// <param name="cable">Failed cable.</param>
        /// <param name="passed">Whether the test passed.</param>
        /// <param name="advancedSpecificationsPassed">Whether all advanced specifications passed.</param>
        /// <param name="canRetry">Whether cable can be retested.</param>
        public CableResult(Cable cable, bool passed, bool advancedSpecificationsPassed, bool canRetry)
        {
            Cable = cable;
            Passed = passed;
            AdvancedSpecificationsPassed = advancedSpecificationsPassed;
            // Passed and AdvancedSpecificationsPassed are separate flags; finished statuses need
            // both true to pass.
            CanRetry = canRetry;
        }

        /// <summary>
        /// Test cable.
        /// </summary>
        public Cable Cable { get; private set; }
        /// <summary>
        /// Whether cable test was passed.
        /// </summary>
        public bool Passed { get; private set; }
        /// <summary>
        /// Whether all advanced specifications passed.
        /// </summary>
        public bool AdvancedSpecificationsPassed { get; private set; }
        /// <summary>
        /// Whether cable test can be retried.
        /// </summary>
        public bool CanRetry { get; private set; }
    }
}
