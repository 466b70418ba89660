using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Runner whose test block gives two separate result streams, T2 and T3, each with its own
    /// progress object. Only the device type T1 is constrained, so the result types stay free.
    /// Operator actions are taken through ITestBlockRunnerActions like the single result runner.
    /// </summary>
    public interface ITestBlockRunnerWithMultipleResults<T1, T2, T3> : ITestBlockRunnerActions
        where T1 : Cybevel.Hardware.Devices.General.IDevice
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
        /// <param name="results1Progress">The first results progress object.</param>
        /// <param name="results2Progress">The second results progress object.</param>
        public Task RunTestBlockAsync(T1 device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, System.Collections.Generic.IEnumerable<TestPlans.CustomFieldValue> customFields, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<T2> results1Progress, System.IProgress<T3> results2Progress);

        #endregion
    }
}
