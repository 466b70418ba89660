using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// A testing polarity fibers test block status.
    /// </summary>
    public class TestingPolarityFibersStatus : ITestBlockStatus
    {
        /// <summary>
        /// Testing polarity fibers status initializer.
        /// </summary>
        /// <param name="fiberIndex">Test fiber index.</param>
        public TestingPolarityFibersStatus(int fiberIndex)
            : this(new List<int> { fiberIndex })
        {
        }

        /// <summary>
        /// Testing polarity fibers status initializer.
        /// </summary>
        /// <param name="fibers">Test fibers index.</param>
        public TestingPolarityFibersStatus(IEnumerable<int> fibers)
        {
            // AvailableActions is never assigned in this class, so it stays null.
            Fibers = fibers.ToList();
        }

        /// <summary>
        /// Testing polarity fibers status.
        /// </summary>
        public EStatus Status => EStatus.TestingPolarityFiber;
        /// <summary>
        /// Available test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; private set; }
        /// <summary>
        /// Test fibers index.
        /// </summary>
        public IReadOnlyList<int> Fibers { get; private set; }
    }
}
