using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Runner that can run real time on a test block starting at a given cable index, inclusive.
    /// The fiber argument defaults to an empty string when not given. T2 is the type of reading
    /// sent to the results progress object.
    /// </summary>
    public interface ITestBlockRunnerWithRealTimeSupport<T1, T2> where T1 : Cybevel.Hardware.Devices.General.IDevice
    {
        #region eFR 

        /// <summary>
        /// Runs the real time of the test block from the start, inclusive.
        /// </summary>
        /// <param name="device">Device to run the real time.</param>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="testBlock">Test block to run.</param>
        /// <param name="cableIndex">Real time of test block will run from this cable index, inclusive.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>        
        /// <param name="resultsProgress">The results progress builder object.</param>
        public Task RunCableRealTimeAsync(T1 device, TestPlan testPlan, TestBlock testBlock, int cableIndex, System.IProgress<ITestBlockStatus> testBlockStatusProgress, System.IProgress<T2> resultsProgress, string fiber = "");

        #endregion
    }
}
