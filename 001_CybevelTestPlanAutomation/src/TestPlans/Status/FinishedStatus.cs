using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block finished status.
    /// </summary>
    public class FinishedStatus : IFinishedStatus
    {
        /// <summary>
        /// Test block finished status initializer.
        /// </summary>
        /// <param name="passed">Whether the test block passed.</param>
        /// <param name="statusSource">Finished status source.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public FinishedStatus(bool passed, EFinishedStatusSource statusSource, IEnumerable<ETestBlockAction> availableActions)
        {
            Passed = passed;
            StatusSource = statusSource;
            // ToList copies the actions; a null sequence throws ArgumentNullException.
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status => EStatus.Finished;
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Whether the test block passed.
        /// </summary>
        public bool Passed { get; protected set; }
        /// <summary>
        /// Finished status source.
        /// </summary>
        public EFinishedStatusSource StatusSource { get; private set; }
    }
}
