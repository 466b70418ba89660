using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Runner for a measurement meter, driven by operator calls such as start, continue, retry and
    /// abort, and running either a test block or its reference. Unlike the other runner contracts
    /// it does not extend ITestBlockRunnerActions, so its actions are separate methods, not
    /// ETestBlockAction values. Progress comes back through the status and reading result progress
    /// objects, so callers see status changes and each reading while the task still runs.
    /// </summary>
    public interface IMeasurementMeterTestBlockRunner<T> where T : Hardware.Devices.General.IDevice
    {
        #region eFR 

        /// <summary>
        /// Starts the test block.
        /// </summary>
        public void Start();

        /// <summary>
        /// Continues the test block.
        /// </summary>
        public void Continue();

        /// <summary>
        /// Retries the current step of the test block.
        /// </summary>
        public void Retry();

        /// <summary>
        /// Retries the cable at the given index.
        /// </summary>
        /// <param name="index">Index of the cable to retry.</param>
        public void RetryCable(int index);

        /// <summary>
        /// Retries all cables of the test block.
        /// </summary>
        public void RetryAll();

        /// <summary>
        /// Ends the test block.
        /// </summary>
        public void End();

        /// <summary>
        /// Aborts the test block.
        /// </summary>
        public void Abort();

        /// <summary>
        /// Runs the test block as and asynchronous operation.
        /// </summary>
        /// <param name="device">The device on which running the test block.</param>
        /// <param name="dutSerialNumber">The serial number of the Device Under Test.</param>
        /// <param name="testPlan">Test plan for the test block test.</param>
        /// <param name="testBlock">Test block for test.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <param name="resultsProgress">The results progress builder object.</param>
        public Task RunTestBlockAsync(T device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, System.Collections.Generic.IEnumerable<TestPlans.CustomFieldValue> customFields, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<TestPlans.Results.IReadingResult> resultsProgress);

        /// <summary>
        /// Runs the reference of the test block as an asynchronous operation.
        /// </summary>
        /// <param name="device">Device to run the reference.</param>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="testBlock">Test block to run.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <param name="resultsProgress">The results progress object.</param>
        public Task ReferenceTestBlockAsync(T device, TestPlan testPlan, TestBlock testBlock, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<TestPlans.Results.IReadingResult> resultsProgress);

        #endregion
    }
}
