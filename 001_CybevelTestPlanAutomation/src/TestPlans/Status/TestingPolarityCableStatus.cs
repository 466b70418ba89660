using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test block is testing polarity cable status.
    /// </summary>
    public class TestingPolarityCableStatus : ITestBlockStatus
    {
        /// <summary>
        /// Testing polarity cable status initializer.
        /// </summary>
        /// <param name="polarityCable">Polarity cable test is running on.</param>
        /// <param name="availableActions">Available test block actions.</param>
        public TestingPolarityCableStatus(PolarityCable polarityCable, IEnumerable<ETestBlockAction> availableActions)
        {
            PolarityCable = polarityCable;
            // The polarity cable is held by reference and can be null; the actions are copied.
            AvailableActions = availableActions.ToList();
        }

        /// <summary>
        /// Test block status.
        /// </summary>
        public EStatus Status => EStatus.TestingPolarityCable;
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Polarity cable test is running on.
        /// </summary>
        public PolarityCable PolarityCable { get; private set; }
    }
}
