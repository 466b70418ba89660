using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// A DUT results already exists status.
    /// </summary>
    public class DUTResultsAlreadyExistStatus : RealTimeStatus
    {
        /// <summary>
        /// DUT results already exists status.
        /// </summary>
        /// <param name="availableActions">Available actions for results already exists.</param>
        /// <param name="message">Results already exists message.</param>
        public DUTResultsAlreadyExistStatus(IEnumerable<ETestBlockAction> availableActions, string message)
            : base(EStatus.DUTResultsAlreadyExist, availableActions, new List<string>(), string.Empty, null, false)
        {
            Message = message;
        }

        /// <summary>
        /// Results exist status message.
        /// </summary>
        public string Message { get; private set; }
    }
}
