using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block is testing DUT status.
    /// </summary>
    public class TestingDUTStatus : ITestBlockStatus
    {
        /// <summary>
        /// Testing DUT status.
        /// </summary>
        /// <param name="cableTestInformation">Cables to test and their fibers.</param>
        /// <param name="polarityCableTestInformation">Polarity cables to test and their number of fibers.</param>
        /// <param name="measurementMode">Cable length measurement mode.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public TestingDUTStatus(IEnumerable<CableTestInformation> cableTestInformation, IEnumerable<PolarityCable> polarityCableTestInformation, EMeasurementMode measurementMode, IEnumerable<ETestBlockAction> availableActions)
        {
            // Each sequence is copied into its own list; a null sequence throws
            // ArgumentNullException.
            CableTestInformation = cableTestInformation.ToList();
            // PolarityCable objects are shared by reference; only the list is new.
            PolarityCableTestInformation = polarityCableTestInformation.ToList();
            MeasurementMode = measurementMode;
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status => EStatus.TestingDUT;
        /// <summary>
        /// Cable length measurement mode.
        /// </summary>
        public EMeasurementMode MeasurementMode { get; private set; }
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Cables to test and their fibers.
        /// </summary>
        public IReadOnlyList<CableTestInformation> CableTestInformation { get; private set; }
        /// <summary>
        /// Polarity cables to test and their number of fibers.
        /// </summary>
        public IReadOnlyList<PolarityCable> PolarityCableTestInformation { get; private set; }
    }
}
