using System.Collections.Generic;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Interface for test block runners that can have actions manually executed.
    /// </summary>
    public interface ITestBlockRunnerActions
    {
        /// <summary>
        /// List of supported test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> SupportedActions { get; }

        /// <summary>
        /// Execute a test block action.
        /// </summary>
        /// <param name="action">Test block action instruction to execute.</param>
        public void ExecuteAction(ITestBlockAction action);
    }
}
