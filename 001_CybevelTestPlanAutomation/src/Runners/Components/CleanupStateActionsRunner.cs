/*
 * Runs the cleanup step that ends a test block. It releases the polarity meter when the block uses
 * polarity, then publishes a final status whose kind depends on whether the runner core's internal
 * cancellation has been requested. Both possible statuses carry an empty action list, and the
 * method returns ETestState.None as the next state.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class CleanupStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly PolarityCore polarityCore;

        public CleanupStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider,
                                         PolarityCore polarityCore)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.polarityCore = polarityCore;
        }

        public ETestState TestState => ETestState.Cleanup;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm,
                                                                           IPTM ptm,
                                                                           TestStateInformation testStateInformation,
                                                                           IProgress<ITestBlockStatus> testBlockStatusProgress,
                                                                           IProgress<IReadingResult> rlmResultsProgress,
                                                                           IProgress<IPolarityResult> ptmResultsProgress,
                                                                           CancellationToken cancellationToken)
        {
            // The meter is cleaned up only for blocks that have polarity, and this is awaited
            // before any status is reported.
            if (testStateInformation.TestBlockHasPolarity)
            {
                await polarityCore.CleanupPolarityMeterAsync(ptm);
            }

            // The runner core's internal token, not the cancellationToken argument, decides
            // between Aborted and None, so an abort raised through the core is what marks the
            // block Aborted.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, new TestBlockStatus(EStatus.Aborted, new List<ETestBlockAction>()));
            }
            else
            {
                //Reset the statuses if the current test procedure is finished so that the user can use the continue or complete action when reporting results
                runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, new TestBlockStatus(EStatus.None, new List<ETestBlockAction>()));
            }

            // None is returned on both paths, after the status has been reported.
            return ETestState.None;
        }
    }
}
