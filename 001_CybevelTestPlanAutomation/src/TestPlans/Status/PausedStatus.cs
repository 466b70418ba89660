using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// A paused test block status.
    /// </summary>
    public class PausedStatus : RealTimeStatus
    {
        /// <summary>
        /// Paused test block status initializer.
        /// </summary>
        /// <param name="availableActions">Available test block actions.</param>
        /// <param name="availableFibers">Available fibers for real-time testing.</param>
        /// <param name="fiber">Fiber to monitor.</param>
        /// <param name="opticalPath">Optical path of fiber.</param>
        /// <param name="message">Paused prompt message.</param>
        /// <param name="realTimeEnabled">Real-time enabled.</param>
        public PausedStatus(IEnumerable<ETestBlockAction> availableActions, IEnumerable<string> availableFibers, string fiber, FiberOpticalPath opticalPath, string message, bool realTimeEnabled)
            : base(EStatus.Paused, availableActions, availableFibers, fiber, opticalPath, realTimeEnabled)
        {
            Message = message;
        }

        /// <summary>
        /// Paused prompt message.
        /// </summary>
        public string Message { get; private set; }
    }
}
