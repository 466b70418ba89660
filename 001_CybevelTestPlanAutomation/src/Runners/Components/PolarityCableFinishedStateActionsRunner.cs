/*
 * Decides what follows after one polarity cable has been measured. It cuts this cable's slice out
 * of the full polarity result and checks it. A recorded mapping exception is reported as an error,
 * and a failed slice is reported as a PolarityFailed status. Both ask for an action from Continue,
 * Retry and Abort. Retry sends the same cable back to TestPolarity without a prompt. Continue, or
 * a pass, takes the next cable index from the queue with a forced prompt, or moves to
 * ReportPolarity once the queue is empty. The shared TestStateInformation carries the cable index,
 * the queue, retry counts and prompt mode between states.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Exceptions;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class PolarityCableFinishedStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly PolarityResultsProcessor polarityResultsProcessor;

        public PolarityCableFinishedStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, PolarityResultsProcessor polarityResultsProcessor)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.polarityResultsProcessor = polarityResultsProcessor;
        }

        public ETestState TestState => ETestState.PolarityCableFinished;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(
            IRLM rlm,
            IPTM ptm,
            TestStateInformation testStateInformation,
            IProgress<ITestBlockStatus>? testBlockStatusProgress,
            IProgress<IReadingResult>? rlmResultsProgress,
            IProgress<IPolarityResult>? ptmResultsProgress,
            CancellationToken cancellationToken)
        {
            // CableIndex selects the cable in the structure, and the same index is reused when
            // Retry loops back.
            PolarityCable polarityCable = testStateInformation.PolarityStructure[testStateInformation.CableIndex];
            // Pass or fail is judged only on this cable's fibers, not on the whole result.
            PolarityResult polarityResultsForCurrentStructure = polarityResultsProcessor.GetPolarityCableResults(testStateInformation.PolarityResult, polarityCable);

            // A mapping exception is handled before the pass check, so it wins even when the
            // sliced result would otherwise pass.
            if (testStateInformation.PolarityAnalysisException is PolarityMappingFailedException polarityMappingFailedException)
            {
                List<ETestBlockAction> errorResponseOptions = [ETestBlockAction.Continue, ETestBlockAction.Retry, ETestBlockAction.Abort];
                ITestBlockAction action = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(new ErrorStatus(polarityMappingFailedException, errorResponseOptions), testBlockStatusProgress);
                return GetNextStateFromFailedPolarityCableResponse(action, testStateInformation, polarityCable, testBlockStatusProgress);
            }
            else if (polarityResultsForCurrentStructure.Passed != true)
            {
                List<ETestBlockAction> polarityFailedResponseOptions = [ETestBlockAction.Continue, ETestBlockAction.Retry, ETestBlockAction.Abort];
                ITestBlockStatus status = new TestBlockStatus(EStatus.PolarityFailed, polarityFailedResponseOptions);
                ITestBlockAction testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.ReportStatusAndGetAction(status, testBlockStatusProgress);
                return GetNextStateFromFailedPolarityCableResponse(testBlockAction, testStateInformation, polarityCable, testBlockStatusProgress);
            }
            // Only the passing path checks cancellation here, because the failure paths check it
            // inside the helper.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.HandleAbort;
            }
            return GetNextContinueState(testStateInformation, polarityCable);
        }

        /// <summary>
        /// Turns the user's answer to a failure into the next state, and clears the stored
        /// exception so it is not reported again on the next visit.
        /// </summary>
        private ETestState GetNextStateFromFailedPolarityCableResponse(ITestBlockAction testBlockAction, TestStateInformation testStateInformation, PolarityCable polarityCable, IProgress<ITestBlockStatus>? testBlockStatusProgress)
        {
            testStateInformation.PolarityAnalysisException = null;
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.HandleAbort;
            }
            // Restores running status after the error or failure prompt, but only once
            // cancellation has been ruled out.
            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);

            switch (testBlockAction.Action)
            {
                case ETestBlockAction.Continue:
                    return GetNextContinueState(testStateInformation, polarityCable);
                case ETestBlockAction.Retry:
                    // Counts retries per cable by reading and writing this cable's entry in the
                    // lookup.
                    testStateInformation.PolarityCableRetryCountLookup[polarityCable] += 1;
                    testStateInformation.PromptMode = EPromptMode.SkipPrompt; // Since we are retrying this cable, we don't need confirmation to go
                    // CableIndex is left unchanged, so TestPolarity measures the same cable again.
                    return ETestState.TestPolarity;
                // Actions other than Continue and Retry throw, unless a cancellation was already
                // detected above.
                default: throw new System.NotSupportedException($"Unsupported test block action encountered.: {testBlockAction.Action}");
            }
        }

        /// <summary>
        /// Example: a queue holding 2 and 3 sets CableIndex to 2 and returns TestPolarity. The next
        /// Continue takes 3, and the one after that, with the queue empty, returns ReportPolarity.
        /// </summary>
        private ETestState GetNextContinueState(TestStateInformation testStateInformation, PolarityCable polarityCable)
        {
            if (testStateInformation.PolarityCablesTestQueue.Count > 0)
            {
                testStateInformation.CableIndex = testStateInformation.PolarityCablesTestQueue.Dequeue();
                testStateInformation.PromptMode = EPromptMode.ForcePrompt; // User must acknowledge they have switched cable
                return ETestState.TestPolarity;
            }
            else
            {
                testStateInformation.PromptMode = EPromptMode.Normal; // User may skip this message
                return ETestState.ReportPolarity;
            }
        }
    }
}
