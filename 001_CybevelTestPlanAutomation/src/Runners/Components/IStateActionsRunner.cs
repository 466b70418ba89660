using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Runs the actions of one state and returns the state that follows, so the machine moves one
    /// step per call. Return loss readings and polarity results go to separate progress objects,
    /// and the polarity module is used in real time. The cancellation token is passed along so a
    /// step can stop midway.
    /// </summary>
    internal interface IStateActionsRunner
    {
        /// <summary>
        /// Gets the test state which represents the action run.
        /// </summary>
        ETestState TestState { get; }

        /// <summary>
        /// Runs the state actions.
        /// </summary>
        /// <param name="rlm">Return loss measurement system to perform cable test.</param>
        /// <param name="ptm">Polarity module to perform polarity test (if real time).</param>
        /// <param name="testStateInformation">Test information about state machine.</param>
        /// <param name="testBlockStatusProgress">Test Block status progress.</param>
        /// <param name="rlmResultsProgress">RLM test results.</param>
        /// <param name="ptmResultsProgress">PTM test results.</param>
        /// <param name="cancellationToken">Token to allow for cancellation.</param>
        public Task<ETestState> RunStateActionsAndGetNextStateAsync(Hardware.Devices.ReturnLoss.IRLM rlm, Hardware.Devices.Polarity.IPTM ptm, TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> rlmResultsProgress, IProgress<IPolarityResult> ptmResultsProgress, CancellationToken cancellationToken);
    }
}
