using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// A test block status.
    /// </summary>
    public class TestBlockStatus : ITestBlockStatus
    {
        /// <summary>
        /// Test block status initializer.
        /// </summary>
        /// <param name="status">Test block status.</param>
        /// <param name="availableTestPlansActions">Available test block actions.</param>
        public TestBlockStatus(EStatus status, IEnumerable<ETestBlockAction> availableTestPlansActions)
        {
            // A general status for any EStatus value that carries no extra data.
            Status = status;
            AvailableActions = availableTestPlansActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status { get; private set; }
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
    }
}
