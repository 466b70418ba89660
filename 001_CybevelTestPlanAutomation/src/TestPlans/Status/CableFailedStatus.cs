using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// A cable failed test block status.
    /// </summary>
    public class CableFailedStatus : RealTimeStatus
    {
        /// <summary>
        /// Cable failed test block initializer.
        /// </summary>
        /// <param name="cable">Cable that has failed.</param>
        /// <param name="failedFibers">List of failed fibers.</param>
        /// <param name="fiberToOpticalPathMap">Dictionary mapping failed fibers to optical path.</param>
        /// <param name="availableActions">Available test block actions.</param>
        /// <param name="realTimeEnabled">Whether real-time is enabled.</param>
        public CableFailedStatus(Cable cable, IEnumerable<string> failedFibers, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap, IEnumerable<ETestBlockAction> availableActions, bool realTimeEnabled)
            : base(EStatus.CableFailed, availableActions, cable.Fibers.Select(cableFiber => cableFiber.Name), failedFibers.First(), fiberToOpticalPathMap[failedFibers.First()], realTimeEnabled)
        {
            // Lazy query, re-evaluated on every Contains call; cost is fibers times failures.
            IEnumerable<string> cableFiberNames = cable.Fibers.Select(cableFiber => cableFiber.Name);

            foreach (string fiber in failedFibers)
            {
                // Each failed fiber must belong to the cable, otherwise ArgumentException.
                if (!cableFiberNames.Contains(fiber))
                    throw new ArgumentException("One or more failed fibers are not part of the specified cable. Fiber: " + fiber + ". Cable: " + cable.Name + ".");
            }

            Cable = cable.Name;
            // The list is copied, so later changes to the caller's sequence are not seen.
            FailedFibers = failedFibers.ToList();
        }

        /// <summary>
        /// Name of cable that has failed.
        /// </summary>
        public string Cable { get; set; }
        /// <summary>
        /// List of failed fibers.
        /// </summary>
        public IReadOnlyList<string> FailedFibers { get; set; }
    }
}
