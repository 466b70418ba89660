using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Runner that can take a reference for a test block before measuring. Unlike the measurement
    /// meter runner, this call also gets the custom fields. T2 is the type of reading sent to the
    /// results progress object.
    /// </summary>
    public interface ITestBlockRunnerWithReferenceSupport<T1, T2> where T1 : Cybevel.Hardware.Devices.General.IDevice
    {
        #region eFR 

        /// <summary>
        /// Runs the reference of the test block.
        /// </summary>
        /// <param name="device">Device to run the reference.</param>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="testBlock">Test block to run.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <param name="resultsProgress">Builder object to build results upon.</param>
        public Task ReferenceTestBlockAsync(T1 device, TestPlan testPlan, TestBlock testBlock, System.Collections.Generic.IEnumerable<TestPlans.CustomFieldValue> customFields, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<T2> resultsProgress);

        #endregion
    }
}
