/*
 * Decides what happens after an abort: either go straight to cleanup or offer to save partial
 * results. The prompt is raised inside an operation with suspended cancellation on the runner
 * core, after the action buffer is cleared, and the chosen action selects a reporting state.
 * Polarity results are reported ahead of IL/RL ones.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class HandleAbortStateActionRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

        public HandleAbortStateActionRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
        }

        public ETestState TestState => ETestState.HandleAbort;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm,
                                                                           IPTM ptm,
                                                                           TestStateInformation testStateInformation,
                                                                           IProgress<ITestBlockStatus> testBlockStatusProgress,
                                                                           IProgress<IReadingResult> rlmResultsProgress,
                                                                           IProgress<IPolarityResult> ptmResultsProgress,
                                                                           CancellationToken cancellationToken)
        {
            // Cleanup is chosen at once in three cases: the plan's wizard data disables partial
            // results, the mode is Reference, or neither polarity nor IL/RL results are
            // unreported. The user is therefore asked only when there is something to save.
            if (!testStateInformation.TestPlan.WizardData.PartialResultsEnabled ||
                testStateInformation.MeasurementMode == EMeasurementMode.Reference ||
                !(testStateInformation.UnreportedPolarityResults || testStateInformation.UnreportedILRLResults))
            {
                return ETestState.Cleanup;
            }

            // Both locals are filled inside the lambda and read after the awaited call returns,
            // which is how they carry the user's answer out of the suspended-cancellation
            // operation.
            ITestBlockStatus savePartialResultStatus = null;
            ITestBlockAction testBlockAction = null;

            await runnerComponentsProvider.CurrentRunnerCore.RunOperationWithSuspendedCancellationAsync(async () =>
            {
                // An Abort given while nothing waited for an action (during a measurement) is
                // still buffered; it must not answer this prompt in the user's place.
                runnerComponentsProvider.CurrentActionBuffer.Reset();
                var message = runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Save partial results?");
                var actionToPerform = new List<ETestBlockAction>() { ETestBlockAction.SavePartialResults, ETestBlockAction.Abort };
                savePartialResultStatus = new SavePartialResultStatus(message, actionToPerform);
                testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.ReportStatusAndGetAction(savePartialResultStatus, testBlockStatusProgress);
            });

            if (testBlockAction.Action == ETestBlockAction.Abort)
            {
                return ETestState.Cleanup;
            }
            else if (testBlockAction.Action == ETestBlockAction.SavePartialResults)
            {
                // Only one report state is returned. Unreported polarity results take precedence,
                // and the IL/RL report is chosen only when no polarity results are pending; if
                // neither flag is set at this point, Cleanup follows.
                if (testStateInformation.UnreportedPolarityResults)
                {
                    return ETestState.ReportPolarity;
                }
                else if (testStateInformation.UnreportedILRLResults)
                {
                    return ETestState.ReportILRL;
                }
                return ETestState.Cleanup;
            }
            else
            {
                // The prompt offered only SavePartialResults and Abort, so any other returned
                // action is rejected with an exception that names it.
                throw new NotSupportedException($"Unsupported action {testBlockAction.Action} in HandleAbort State");
            }
        }
    }
}
