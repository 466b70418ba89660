/*
 * Status for real-time monitoring that copies the allowed actions and fibers and records the
 * selected fiber with its optical path, requiring the fiber to be one of the allowed fibers.
 * SetFiber later changes the selection under a stricter check and leaves OpticalPath as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    public class RealTimeStatus : ITestBlockStatus
    {
        public RealTimeStatus(EStatus status, IEnumerable<Cybevel.TestPlanAutomation.TestPlans.TestBlockActions.ETestBlockAction> availableActions, IEnumerable<string> availableFibers, string fiber, FiberOpticalPath opticalPath, bool realTimeEnabled)
        {
            this.Status = status;
            this.Fiber = fiber;
            this.OpticalPath = opticalPath;
            this.AvailableActions = availableActions.ToList();
            this.AvailableFibers = availableFibers.ToList();

            // The one exception is an empty fiber list with a null or empty fiber; no fibers with
            // "3" throws, and fibers {"1"} with an empty fiber throws.
            if (!this.AvailableFibers.Contains(this.Fiber) && (this.AvailableFibers.Count != 0 || !string.IsNullOrEmpty(fiber)))
            {
                throw new ArgumentException("The specified fiber is not an available real-time fiber. Fiber: " + fiber + ".");
            }

            this.RealTimeEnabled = realTimeEnabled;
        }

        public string Fiber { get; private set; }

        public FiberOpticalPath OpticalPath { get; private set; }

        public Cybevel.TestPlanAutomation.TestPlans.Status.EStatus Status { get; private set; }

        public IReadOnlyList<Cybevel.TestPlanAutomation.TestPlans.TestBlockActions.ETestBlockAction> AvailableActions { get; private set; }

        public IReadOnlyList<string> AvailableFibers { get; private set; }

        public bool RealTimeEnabled { get; private set; }

        /// <summary>
        /// Here an empty list rejects every fiber, including null or empty.
        /// </summary>
        internal void SetFiber(string fiber)
        {
            if (!this.AvailableFibers.Contains(fiber))
            {
                throw new ArgumentException("The specified fiber is not an available real-time fiber. Fiber: " + fiber + ".");
            }

            this.Fiber = fiber;
        }
    }
}
