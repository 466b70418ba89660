using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Represents the interface for test block runner statuses.
    /// </summary>
    public interface ITestBlockStatus
    {
        #region Properties

        /// <summary>
        /// The type of status. 
        /// </summary>
        public EStatus Status { get; }

        /// <summary>
        /// The available actions (if any).
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; }
        #endregion
    }
}
