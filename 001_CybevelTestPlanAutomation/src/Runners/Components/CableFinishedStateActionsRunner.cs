/*
 * Decides where a cable test goes after one cable's measurements finish. It takes that cable's
 * readings out of the full IL/RL results and checks whether each one passed. If the cable's test
 * includes polarity, it also checks the polarity outcome. On any failure it reports a status
 * listing the allowed actions, waits for the chosen action and maps it to the next state. All
 * progress is kept in the shared TestStateInformation, which these methods update: current cable
 * index, cable queue, retry counts, prompt mode and retest flags. After each wait, the runner
 * core's internal cancellation token is checked so an abort wins over the chosen action.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Exceptions;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;

namespace Cybevel.TestPlanAutomation.Runners.Components;

internal class CableFinishedStateActionsRunner(
    IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider,
    RealTimeActionsRunner realTimeActionsRunner,
    CableTestProcessor cableTestProcessor,
    PolarityResultsProcessor polarityResultsProcessor
    ) : IStateActionsRunner
{
    private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider = runnerComponentsProvider;
    private readonly RealTimeActionsRunner realTimeActionsRunner = realTimeActionsRunner;
    private readonly CableTestProcessor cableTestProcessor = cableTestProcessor;
    private readonly PolarityResultsProcessor polarityResultsProcessor = polarityResultsProcessor;

    /// <summary>
    /// Identifies this runner as the handler for the CableFinished state.
    /// </summary>
    public ETestState TestState => ETestState.CableFinished;

    /// <summary>
    /// IL/RL reading failures are checked first and take precedence. Polarity is only examined when
    /// every reading passed, with a polarity mapping exception taking priority over a plain
    /// polarity failure.
    /// </summary>
    public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm, IPTM ptm, TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult>? rlmResultsProgress, IProgress<IPolarityResult>? ptmResultsProgress, CancellationToken cancellationToken)
    {
        // Only the first procedure of the block's specification supplies the retry limit and the
        // retest setting used here.
        var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];
        var cable = testStateInformation.TestStructure[testStateInformation.CableIndex];

        Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.PolarityCable? polarityCable = null;
        PolarityResult? polarityCableResults = null;
        bool cableTestHasPolarity = false;
        if (cableTestProcessor.DetermineIfTestingPolarityCable(testStateInformation.CableIndex, testStateInformation.PolarityStructure, testStateInformation.IntegratedPolarityTest))
        {
            polarityCable = testStateInformation.PolarityStructure?[testStateInformation.CableIndex];
            cableTestHasPolarity = true;
            // polarityCableResults is filled only in this branch, so it is non-null exactly when
            // cableTestHasPolarity is true.
            polarityCableResults = polarityResultsProcessor.GetPolarityCableResults(testStateInformation.PolarityResult, polarityCable);
        }

        var cableResults = GetCableResults(testStateInformation.FullILRLResults, cable);

        ITestBlockAction testBlockAction;
        // A reading counts as failed if either its basic result or its advanced specification
        // result is false.
        if (cableResults.Any(result => !result.Passed || !result.AdvancedSpecificationsPassed))
        {
            // Several readings can share a fiber, so duplicates are removed. For example, fibers
            // A, A, B with only the second A failing give the single entry A.
            var failedChannels = cableResults.Where(result => !result.Passed || !result.AdvancedSpecificationsPassed).Select(result => result.Fiber).Distinct();
            var availableActions = GetFailedCableAvailableActions(testStateInformation);

            if (cable.Fibers.Count > 1)
            {
                // ChangeFiber is appended after the mode-dependent list is built, so it is offered
                // only for cables with more than one fiber, in both Reference and Measurement
                // mode.
                availableActions.Add(ETestBlockAction.ChangeFiber);
            }

            // Live display during the failure prompt is enabled only in Measurement mode with
            // real-time display not disabled.
            var failedCableStatus = new CableFailedStatus(cable, failedChannels, testStateInformation.FiberToOpticalPathMap, availableActions, testStateInformation.MeasurementMode == EMeasurementMode.Measurement && testStateInformation.TestBlock.RealTimeDisplayMode != ERealTimeDisplayMode.Disabled);
            testBlockAction = await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testProcedure, testStateInformation.FiberToOpticalPathMap, failedCableStatus, true, testBlockStatusProgress, rlmResultsProgress, cancellationToken);

            // When an abort arrived during the wait, the code returns before the real-time cleanup
            // call.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.HandleAbort;
            }
            await realTimeActionsRunner.CleanupTestRealTimeAsync(rlm, testProcedure, testBlockStatusProgress, cancellationToken);
            return GetNextStateFromFailedCableResponse(testBlockAction, testStateInformation, cable, cableTestHasPolarity, testBlockStatusProgress);
        }


        if (cableTestHasPolarity)
        {
            // A polarity mapping failure is reported as an error carrying the exception, rather
            // than as a PolarityFailed status.
            if (testStateInformation.PolarityAnalysisException is PolarityMappingFailedException polarityMappingFailedException)
            {
                var availableActions = GetFailedCableAvailableActions(testStateInformation);
                testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(new ErrorStatus(polarityMappingFailedException, availableActions), testBlockStatusProgress);
                return GetNextStateFromFailedCableResponse(testBlockAction, testStateInformation, cable, cableTestHasPolarity, testBlockStatusProgress);
            }
            else if (!polarityCableResults!.Passed.GetValueOrDefault())
            {
                var availableActions = GetFailedCableAvailableActions(testStateInformation);
                ITestBlockStatus status = new TestBlockStatus(EStatus.PolarityFailed, availableActions);
                testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.ReportStatusAndGetAction(status, testBlockStatusProgress);
                return GetNextStateFromFailedCableResponse(testBlockAction, testStateInformation, cable, cableTestHasPolarity, testBlockStatusProgress);
            }
            else
            {
                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return ETestState.HandleAbort;
                }
            }
        }
        // Reached when every reading passed and polarity either passed or was not part of this
        // cable's test.
        return GetNextContinueState(testStateInformation, cable, cableTestHasPolarity);
    }

    /// <summary>
    /// Assumes the cable's readings sit in one contiguous run in Results. It requires at least one
    /// of them. Example: fibers [A1, A2, B1, B2, C1] for a cable holding B1 and B2 give starting 2
    /// and ending 4, so GetRange(2, 2) returns the B readings.
    /// </summary>
    private List<TestReadingResult> GetCableResults(InternalRunnerServerRLMResults fullResults, TestPlans.TestElements.Structured.Cable cable)
    {
        var starting = 0;
        var cableFiberNames = cable.Fibers.Select(fiber => fiber.Name).ToHashSet();
        while (!cableFiberNames.Contains(fullResults.Results[starting].Fiber))
        {
            starting++;
        }

        var ending = starting;
        while (ending < fullResults.Results.Count && cableFiberNames.Contains(fullResults.Results[ending].Fiber))
        {
            ending++;
        }

        return fullResults.Results.GetRange(starting, ending - starting);
    }

    /// <summary>
    /// Reference mode never offers Continue. In Measurement mode, an AllowableRetryCount of -1
    /// means retries are unlimited. Example: a limit of 2 with this cable already retried 2 times
    /// gives Continue and Abort, with no Retry.
    /// </summary>
    private List<ETestBlockAction> GetFailedCableAvailableActions(TestStateInformation testStateInformation)
    {
        var cable = testStateInformation.TestStructure[testStateInformation.CableIndex];
        var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];

        if (testStateInformation.MeasurementMode == EMeasurementMode.Reference)
        {
            return [ETestBlockAction.Retry, ETestBlockAction.Abort];
        }

        if (testProcedure.AllowableRetryCount > -1 && testStateInformation.CableRetryCountLookup[cable] >= testProcedure.AllowableRetryCount)
        {
            return [ETestBlockAction.Continue, ETestBlockAction.Abort];
        }
        else
        {
            return [ETestBlockAction.Continue, ETestBlockAction.Retry, ETestBlockAction.Abort];
        }
    }

    /// <summary>
    /// Clears any polarity exception, checks for an abort and reports Running status again before
    /// acting on the choice. Any action other than Continue or Retry throws NotSupportedException.
    /// </summary>
    private ETestState GetNextStateFromFailedCableResponse(ITestBlockAction testBlockAction, TestStateInformation testStateInformation, TestPlans.TestElements.Structured.Cable cable, bool cableTestHasPolarity, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        testStateInformation.PolarityAnalysisException = null;

        if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
        {
            return ETestState.HandleAbort;
        }

        runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
        switch (testBlockAction.Action)
        {
            case ETestBlockAction.Continue:
                {
                    return GetNextContinueState(testStateInformation, cable, cableTestHasPolarity);
                }
            case ETestBlockAction.Retry:
                if (testStateInformation.MeasurementMode == EMeasurementMode.Measurement)
                {
                    // Retries are counted only in Measurement mode, matching the limit check,
                    // which Reference mode does not use.
                    testStateInformation.CableRetryCountLookup[cable]++;
                }
                // Whether the retest covers only the failed channels comes from the procedure's
                // RetryFailedChannels setting.
                testStateInformation.RetestFailedOnly = testStateInformation.TestBlock.Specification.Procedures[0].RetryFailedChannels;
                // The repeated test starts without the usual prompt.
                testStateInformation.PromptMode = EPromptMode.SkipPrompt;
                return ETestState.TestCable;
            default:
                throw new NotSupportedException($"Unsupported test block action encountered.: {testBlockAction.Action}");
        }
    }

    /// <summary>
    /// Moves on to the next queued cable, or, with the queue empty, to reporting.
    /// </summary>
    private ETestState GetNextContinueState(TestStateInformation testStateInformation, TestPlans.TestElements.Structured.Cable cable, bool cableTestHasPolarity)
    {
        testStateInformation.PolarityAnalysisException = null;
        // In retests-only mode RetestFailedOnly stays set, so later cables also retest only their
        // failed channels.
        if (!testStateInformation.RetestsOnlyMode)
        {
            testStateInformation.RetestFailedOnly = false;
        }
        testStateInformation.PromptMode = EPromptMode.Normal;

        if (testStateInformation.CablesTestQueue.Count > 0)
        {
            // A queued index at or beyond the polarity structure's count means no polarity cables
            // remain. If a polarity result exists it is reported first, and the queue is left
            // untouched. Example: with a count of 4 and 4 next in the queue, the state becomes
            // ReportPolarity.
            if (cableTestHasPolarity && testStateInformation.CablesTestQueue.Peek() >= testStateInformation.PolarityStructure!.Count)
            {
                if (testStateInformation.PolarityResult.Passed.HasValue)
                {
                    return ETestState.ReportPolarity;
                }
            }

            // Dequeuing makes the next cable current before it is tested.
            testStateInformation.CableIndex = testStateInformation.CablesTestQueue.Dequeue();
            return ETestState.TestCable;
        }
        else
        {
            if (cableTestHasPolarity)
            {
                if (testStateInformation.PolarityResult.Passed.HasValue)
                {
                    return ETestState.ReportPolarity;
                }
            }

            // In Reference mode the measurements are saved as the IL reference instead of being
            // reported.
            if (testStateInformation.MeasurementMode == EMeasurementMode.Reference)
            {
                return ETestState.SavePersistentILReference;
            }
            return ETestState.ReportILRL;
        }
    }
}
