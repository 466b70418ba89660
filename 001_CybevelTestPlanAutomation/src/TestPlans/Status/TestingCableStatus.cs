using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block is testing cable status.
    /// </summary>
    public class TestingCableStatus : ITestBlockStatus
    {
        /// <summary>
        /// Testing cable status initializer.
        /// </summary>
        /// <param name="cable">Cable to test.</param>
        /// <param name="fibersToTest">Fibers to test.</param>
        /// <param name="measurementMode">Cable length measurement mode.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public TestingCableStatus(Cable cable, IEnumerable<Fiber> fibersToTest, EMeasurementMode measurementMode, IEnumerable<ETestBlockAction> availableActions)
        {
            Cable = cable;
            // Inputs are copied into lists so later changes to the caller's sequences are not
            // seen.
            FibersToTest = fibersToTest.ToList();
            MeasurementMode = measurementMode;
            // ToList throws ArgumentNullException if any sequence is null; cable is held by
            // reference.
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status => EStatus.TestingCable;
        /// <summary>
        /// Cable length measurement mode.
        /// </summary>
        public EMeasurementMode MeasurementMode { get; private set; }
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Cable to test.
        /// </summary>
        public Cable Cable { get; private set; }
        /// <summary>
        /// Fibers to test.
        /// </summary>
        public IReadOnlyList<Fiber> FibersToTest { get; private set; }
    }
}
