using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.Hardware.Devices.Polarity;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Polarity Test Core operations
    /// </summary>
    internal interface IPolarityCore
    {
        #region Initialization & Cleanup
        /// <summary>
        /// Initialize a given polarity meter device for a polarity test.
        /// </summary>
        /// <param name="polarityMeter">Polarity meter to initialize.</param>
        /// <param name="testPlan">Test plan.</param>    
        /// <param name="polarityStructure">Polarity structure.</param>
        /// <param name="testBlockStatusProgress">Test Block status progress.</param>
        public Task InitializePolarityMeterAsync(Hardware.Devices.Polarity.IPTM polarityMeter, TestPlan testPlan, IReadOnlyList<PolarityCable> polarityStructure, System.IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Cleanup the polarity meter.
        /// </summary>
        /// <param name="polarityMeter">Polarity meter to cleanup</param>    
        public Task CleanupPolarityMeterAsync(Hardware.Devices.Polarity.IPTM polarityMeter);
        #endregion

        /// <summary>
        /// Get a task to run the polarity test.
        /// </summary>
        /// <param name="testProcedure">Defines the procedure to run the test with and populate results.</param>
        public Task<PolarityResult> RunPolarityAsync(IPTM polarityMeter, TestProcedure testProcedure, PolarityCable polarityCable, System.IProgress<ITestBlockStatus> testBlockStatusProgress, CancellationToken cancellationToken);
    }
}
