using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block finished with error status.
    /// </summary>
    public class ErrorStatus : ITestBlockStatus
    {
        /// <summary>
        /// Test block finished with error status initializer.
        /// </summary>
        /// <param name="message">Error prompt message.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public ErrorStatus(string message, IEnumerable<ETestBlockAction> availableActions)
        {
            Message = message;
            Exception = null;
            // Exception stays null, so callers can tell a plain message error from a caught
            // exception.
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block finished with error status initializer.
        /// </summary>
        /// <param name="exception">Exception that caused test block to fail.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public ErrorStatus(Exception exception, IEnumerable<ETestBlockAction> availableActions)
        {
            // A null exception is rejected because its Message is read next.
            if (exception == null)
                throw new ArgumentNullException("Error status exception argument cannot be null.");

            Message = exception.Message;
            Exception = exception;
            // ToList copies the actions; a null sequence throws ArgumentNullException.
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status => EStatus.Error;
        /// <summary>
        /// Available test actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Error prompt message.
        /// </summary>
        public string Message { get; private set; }
        /// <summary>
        /// Exception if thrown.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
