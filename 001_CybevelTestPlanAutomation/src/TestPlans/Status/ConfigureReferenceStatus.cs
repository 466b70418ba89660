using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block configure reference status.
    /// </summary>
    public class ConfigureReferenceStatus : RealTimeStatus
    {
        /// <summary>
        /// Configure reference test block status initializer.
        /// </summary>
        /// <param name="message">Configure reference prompt message.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public ConfigureReferenceStatus(string message, IEnumerable<ETestBlockAction> availableActions)
            : base(EStatus.ConfigureReference, availableActions, new List<string>(), string.Empty, null, false)
        {
            Message = message;
        }

        /// <summary>
        /// Configure reference prompt message.
        /// </summary>
        public string Message { get; set; }
    }
}
