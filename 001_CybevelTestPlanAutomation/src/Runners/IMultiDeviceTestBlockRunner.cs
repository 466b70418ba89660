using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Runner that drives two devices of types T1 and T2 in one test block. T3 and T4 are the
    /// reading types each device reports, each through its own progress object, so first and second
    /// readings never share one stream. T3 and T4 carry no constraint, so any result type can be
    /// used. Operator actions come through ITestBlockRunnerActions.
    /// </summary>
    internal interface IMultiDeviceTestBlockRunner<T1, T2, T3, T4> : ITestBlockRunnerActions
        where T1 : Cybevel.Hardware.Devices.General.IDevice
        where T2 : Cybevel.Hardware.Devices.General.IDevice
    {
        /// <summary>
        /// Get a task to run the test block as an asynchronous operation, using the specified device and a second device.
        /// </summary>
        /// <param name="device">Device to run the test block with.</param>
        /// <param name="secondDevice">Second device to run the test block with.</param>
        /// <param name="dutSerialNumber">The serial number of the Device Under Test.</param>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="testBlock">Test block to run.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <param name="testBlockStatusProgress">Progress object for the status.</param>
        /// <param name="resultsProgress">Progress object for collecting the first readings of the test block results.</param>
        /// <param name="secondDeviceResultsProgress">Progress object for collecting the second readings of the test block results.</param>
        /// <returns>Task representing the operation of running the test block.</returns>
        public Task RunTestBlockAsync(T1 device, T2 secondDevice, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, System.Collections.Generic.IEnumerable<TestPlans.CustomFieldValue> customFields, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<T3> resultsProgress, System.IProgress<T4> secondDeviceResultsProgress);
    }
}
