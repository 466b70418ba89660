using Cybevel.TestPlanAutomation.Runners.Core;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Test block runners interface with configurable components.
    /// </summary>
    internal interface ITestBlockRunnerWithConfigurableComponents
    {
        /// <summary>
        /// Components the runner works with, read through a provider so they can be swapped or
        /// reset between runs.
        /// </summary>
        internal IRunnerComponentsProvider RunnerComponentsProvider { get; }
    }
}
