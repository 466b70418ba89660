/*
 * Handles the InitializeHardware state of the test state machine. It reports running status, then
 * initializes the return-loss meter if the block has IL/RL and the polarity meter if the block has
 * polarity. Cancellation on the runner core's internal token is checked after each step and sends
 * the machine to Cleanup. Otherwise the next state is HandleExistingResults.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Chosen for the state named by TestState, and returns the next state to run.
    /// </summary>
    internal class InitializeHardwareStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly PolarityCore polarityCore;
        private readonly HardwareInitializationRunner hardwareInitializationRunner;

        public InitializeHardwareStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, PolarityCore polarityCore, HardwareInitializationRunner hardwareInitializationRunner)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.polarityCore = polarityCore;
            this.hardwareInitializationRunner = hardwareInitializationRunner;
        }

        public ETestState TestState => ETestState.InitializeHardware;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(
            IRLM rlm,
            IPTM ptm,
            TestStateInformation testStateInformation,
            IProgress<ITestBlockStatus>? testBlockStatusProgress,
            IProgress<IReadingResult>? rlmResultsProgress,
            IProgress<IPolarityResult>? ptmResultsProgress,
            CancellationToken cancellationToken)
        {
            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
            // Either initialization can be skipped, so a block with neither IL/RL nor polarity
            // goes straight to the cancellation checks.
            if (testStateInformation.TestBlockHasILRL)
            {
                await hardwareInitializationRunner.InitializeRLMAsync(rlm, testStateInformation.TestBlock, testBlockStatusProgress, cancellationToken);
            }
            // Checked after the meter step so that a cancellation during it stops before the
            // polarity meter is touched.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }
            if (testStateInformation.TestBlockHasPolarity)
            {
                await polarityCore.InitializePolarityMeterAsync(ptm, testStateInformation.TestPlan, testStateInformation.PolarityStructure, testBlockStatusProgress);
            }
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }
            // Reached only when neither check saw a cancellation request.
            return ETestState.HandleExistingResults;
        }
    }
}
