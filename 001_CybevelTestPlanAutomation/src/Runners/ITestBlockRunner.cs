using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Test block runner interface.
    /// </summary>
    public interface ITestBlockRunner<T1, T2> : ITestBlockRunnerActions
        where T1 : Hardware.Devices.General.IDevice
    {
        #region eFR 

        /// <summary>
        /// Runs the test block as and asynchronous operation.
        /// </summary>
        /// <param name="device">The device on which running the test block.</param>
        /// <param name="dutSerialNumber">The serial number of the Device Under Test.</param>
        /// <param name="testPlan">Test plan for the test block test.</param>
        /// <param name="testBlock">Test block for test.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <param name="resultsProgress">The results progress object.</param>
        public Task RunTestBlockAsync(T1 device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, System.Collections.Generic.IEnumerable<TestPlans.CustomFieldValue> customFields, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<T2> resultsProgress);
    }
    #endregion
}
