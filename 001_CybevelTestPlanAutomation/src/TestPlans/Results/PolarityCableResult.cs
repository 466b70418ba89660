using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Polarity cable test result.
    /// </summary>
    public class PolarityCableResult
    {
        /// <summary>
        /// Polarity cable test result initializer.
        /// </summary>
        /// <param name="polarityCable">Polarity cable test.</param>
        /// <param name="passed">Whether the polarity cable results were passed.</param>
        /// <param name="canRetry">Whether the polarity cable can be retried.</param>
        public PolarityCableResult(PolarityCable polarityCable, bool passed, bool canRetry)
        {
            PolarityCable = polarityCable;
            Passed = passed;
            // Passed is a plain bool, unlike PolarityResult.Passed, which can be null while
            // incomplete.
            CanRetry = canRetry;
        }

        /// <summary>
        /// Polarity cable test.
        /// </summary>
        public PolarityCable PolarityCable { get; private set; }
        /// <summary>
        /// Whether the polarity cable results were passed.
        /// </summary>
        public bool Passed { get; private set; }
        /// <summary>
        /// Whether the polarity cable can be retried.
        /// </summary>
        public bool CanRetry { get; private set; }
    }
}
