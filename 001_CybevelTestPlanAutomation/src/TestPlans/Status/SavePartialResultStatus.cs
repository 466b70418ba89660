using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Save partial results status.
    /// </summary>
    public class SavePartialResultStatus : TestBlockStatus
    {
        /// <summary>
        /// Save partial results status.
        /// </summary>
        /// <param name="message">Save partial results prompt message.</param>
        /// <param name="availableTestPlansActions">Available test block actions.</param>
        public SavePartialResultStatus(string message, IEnumerable<ETestBlockAction> availableTestPlansActions)
            : base(EStatus.SavePartialResults, availableTestPlansActions)
        {
            Message = message;
        }

        /// <summary>
        /// Save partial results prompt message.
        /// </summary>
        public string Message { get; set; }
    }
}
