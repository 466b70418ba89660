/*
 * Handles the case where results from an earlier run for the same device serial number may already
 * exist on the server. Outside Reference mode it fetches the latest combined results, classifies
 * them against the test block through the DUT results analyzer, and prompts the user through the
 * real-time actions runner. Depending on the answer, it either leaves the previous results unused,
 * or loads them into the shared test state information and reports them. After a load it jumps to
 * the summary, or lets the reload processor rebuild the state of an incomplete test. When testing
 * proceeds normally, GetNextState dequeues the next cable and picks the first testing state.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class HandleExistingResultsStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        private readonly RealTimeActionsRunner realTimeActionsRunner;
        private readonly ServerResultsToRunnerResultsConverter serverResultsToRunnerResultsConverter;
        private readonly DUTResultsAnalyzer dutResultsAnalyzer;
        private readonly TestReloadProcessor testReloadProcessor;

        public HandleExistingResultsStateActionsRunner(IRunnerComponentsProvider runnerComponentsProvider,
                                                 RealTimeActionsRunner realTimeActionsRunner,
                                                 DUTResultsAnalyzer dutResultsAnalyzer,
                                                 TestReloadProcessor testReloadProcessor,
                                                 ServerResultsToRunnerResultsConverter serverResultsToRunnerResultsConverter)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.realTimeActionsRunner = realTimeActionsRunner;
            this.serverResultsToRunnerResultsConverter = serverResultsToRunnerResultsConverter;
            this.dutResultsAnalyzer = dutResultsAnalyzer;
            this.testReloadProcessor = testReloadProcessor;
        }

        public ETestState TestState => ETestState.HandleExistingResults;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm,
                                                                           IPTM ptm,
                                                                           TestStateInformation testStateInformation,
                                                                           IProgress<ITestBlockStatus> testBlockStatusProgress,
                                                                           IProgress<IReadingResult> rlmResultsProgress,
                                                                           IProgress<IPolarityResult> ptmResultsProgress,
                                                                           CancellationToken cancellationToken)
        {
            // Stays null in Reference mode, where the server is never queried.
            CombinedDUTResults previousDUTResults = null;
            var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];
            // Reference runs skip the server lookup and the prompt entirely and go straight to
            // choosing the next cable.
            if (testStateInformation.MeasurementMode == EMeasurementMode.Reference)
            {
                return GetNextState(testStateInformation, testBlockStatusProgress);
            }

            var retry = true;
            // A successful fetch clears retry. A failed fetch leaves the method from inside the
            // catch block, so the error prompt never leads to a second fetch.
            while (retry)
            {
                try
                {
                    previousDUTResults = await runnerComponentsProvider.CurrentXNS.GetLatestResultsForDUTAsync(testStateInformation.DUTSerialNumber);
                    retry = false;
                }
                catch (Exception ex)
                {
                    ITestBlockAction testBlockAction;
                    // When an inner exception exists, its message is passed to the catalog string
                    // as a second argument after the outer message.
                    if (ex.InnerException != null)
                    {
                        testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.
                            ReportErrorAndGetAction(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not retrieve previous results from the server. Error: {0}. Inner Error: {1}.", ex.Message, ex.InnerException.Message), testBlockStatusProgress);
                    }
                    else
                    {
                        testBlockAction = await runnerComponentsProvider.CurrentRunnerCore.
                            ReportErrorAndGetAction(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not retrieve previous results from the server. Error: {0}.", ex.Message), testBlockStatusProgress);
                    }

                    // Abort ends the block in Cleanup. Any other answer continues through
                    // GetNextState as though there were nothing to load.
                    if (testBlockAction.Action == ETestBlockAction.Abort)
                    {
                        return ETestState.Cleanup;
                    }

                    return GetNextState(testStateInformation, testBlockStatusProgress);
                }
            }

            // If cancellation was raised through the runner core while the fetch was awaited, the
            // block goes to Cleanup before any prompt is shown.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }
            else
            {
                // The IL/RL and polarity states are computed first, and their ResultsState values
                // feed the combined state. The two per-kind objects are kept because a reload of
                // an incomplete test also needs them.
                var ilrlResultsStateForTestBlock = dutResultsAnalyzer.DetermineILRLResultsStateForTestBlock(previousDUTResults, testStateInformation.TestBlock);
                var polarityResultsStateForTestBlock = dutResultsAnalyzer.DeterminePolarityResultsStateForTestBlock(previousDUTResults, testStateInformation.TestBlock, testStateInformation.PolarityStructure);
                var dutResultsStateForTestBlock = dutResultsAnalyzer.DetermineDetailedDUTResultsStateForTestBlock(previousDUTResults, testStateInformation.TestBlock, ilrlResultsStateForTestBlock.ResultsState, polarityResultsStateForTestBlock.ResultsState);

                // When no results exist for this block the user is not prompted, and testing
                // starts through GetNextState at the end of the method.
                if (dutResultsStateForTestBlock != EFullDUTResultsStateForTestBlock.NoDUTResultsExistForTestBlock)
                {
                    RealTimeStatus testStatus;
                    var actionToPerform = new List<ETestBlockAction>();
                    string message;

                    // Complete and incomplete results from the same plan both offer Load, Skip or
                    // Abort. Results from a different test plan offer only Continue or Abort.
                    if (dutResultsStateForTestBlock == EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestComplete)
                    {
                        message = runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("There are previous results for this serial number from the same test plan. Do you want to load the previous results?");
                        actionToPerform = new List<ETestBlockAction>() { ETestBlockAction.LoadExistingResults, ETestBlockAction.SkipLoadingExistingResults, ETestBlockAction.Abort };
                    }
                    else if (dutResultsStateForTestBlock == EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestIncomplete)
                    {
                        message = runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("There are partial previous results for this serial number from the same test plan. Do you want to load the previous results and continue testing?");
                        actionToPerform = new List<ETestBlockAction>() { ETestBlockAction.LoadExistingResults, ETestBlockAction.SkipLoadingExistingResults, ETestBlockAction.Abort };
                    }
                    else
                    {
                        message = runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("There are previous results for this serial number from a different test plan. Do you want to continue with the test?");
                        actionToPerform = new List<ETestBlockAction>() { ETestBlockAction.Continue, ETestBlockAction.Abort };
                    }

                    // The prompt runs through the real-time actions runner with the block's first
                    // procedure and the fiber-to-optical-path map, and the method waits here until
                    // an action comes back.
                    testStatus = new DUTResultsAlreadyExistStatus(actionToPerform, message);
                    var testAction = await realTimeActionsRunner.
                        RunRealTimeAndWaitForAction(rlm, testProcedure, testStateInformation.FiberToOpticalPathMap, testStatus, true, testBlockStatusProgress,
                                                    rlmResultsProgress, cancellationToken);

                    // Internal cancellation requested during the wait takes precedence over
                    // whatever action was returned.
                    if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                    {
                        return ETestState.Cleanup;
                    }

                    if (testAction.Action == ETestBlockAction.Abort)
                    {
                        return ETestState.Cleanup;
                    }

                    // Continue and SkipLoadingExistingResults both leave the server results unused
                    // and start testing normally.
                    if (testAction.Action == ETestBlockAction.Continue || testAction.Action == ETestBlockAction.SkipLoadingExistingResults)
                    {
                        return GetNextState(testStateInformation, testBlockStatusProgress);
                    }
                    else
                    {
                        // Any remaining answer is treated as a load. The results are written into
                        // the state information and reported before the next state is chosen.
                        LoadPreviousResults(previousDUTResults, testStateInformation, rlmResultsProgress,
                                            ptmResultsProgress);

                        // A complete previous test needs no further measurements. Both cable
                        // queues are emptied, the finished status is marked as coming from a
                        // results load, and the runner moves to the summary.
                        if (dutResultsStateForTestBlock == EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestComplete)
                        {
                            testStateInformation.CablesTestQueue.Clear();
                            testStateInformation.PolarityCablesTestQueue.Clear();
                            testStateInformation.FinishedStatusSource = EFinishedStatusSource.ExistingResultsLoad;
                            return ETestState.TestSummary;
                        }
                        else if (dutResultsStateForTestBlock == EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestIncomplete)
                        {
                            // For an incomplete test, the reload processor uses the per-kind
                            // result states to decide which state to resume in. The running status
                            // is reported before that state is returned.
                            var state = testReloadProcessor.ReconstructTestState(ilrlResultsStateForTestBlock,
                                                                                  polarityResultsStateForTestBlock,
                                                                                  testStateInformation);
                            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                            return state;
                        }
                    }
                }
            }
            // Reached when no results exist for the block, or when a load happened under a state
            // other than the two same-plan states; testing then starts normally.
            return GetNextState(testStateInformation, testBlockStatusProgress);

        }



        /// <summary>
        /// Copies server results into the shared state. Polarity mappings are applied fiber by
        /// fiber and then reported once, and IL/RL results replace FullILRLResults and are reported
        /// one by one. Nothing is loaded for a kind that the block does not test or that the server
        /// did not return.
        /// </summary>
        private void LoadPreviousResults(CombinedDUTResults previousDUTResults,
                                                                           TestStateInformation testStateInformation,
                                                                           IProgress<IReadingResult> rlmResultsProgress,
                                                                           IProgress<IPolarityResult> ptmResultsProgress)
        {
            if (testStateInformation.TestBlockHasPolarity)
            {
                if (previousDUTResults.PolarityResults?.DetectedMapping != null)
                {
                    // Only as many entries as both lists hold are applied, so a shorter server
                    // mapping leaves the remaining fibers as they were.
                    for (int i = 0; i < Math.Min(testStateInformation.PolarityResult.MappingResults.Count, previousDUTResults.PolarityResults.DetectedMapping.Count); ++i)
                    {
                        var detectedValueFromServer = previousDUTResults.PolarityResults.DetectedMapping[i];
                        // A server value of 0 becomes null. For example, DetectedMapping [2, 0]
                        // with PolarityFibers [3, 5] calls UpdateResults with [2] for index 2 and
                        // with [null] for index 4.
                        int? detectedValue = detectedValueFromServer != 0 ? detectedValueFromServer : (int?)null;
                        int fiberIndex;
                        // PolarityFibers holds 1-based fiber numbers, which is why one is
                        // subtracted. When PolarityFibers is absent, entry i maps directly to
                        // fiber index i.
                        if (previousDUTResults.PolarityResults.PolarityFibers != null)
                        {
                            fiberIndex = previousDUTResults.PolarityResults.PolarityFibers[i] - 1;
                        }
                        else
                        {
                            fiberIndex = i;
                        }
                        testStateInformation.PolarityResult.UpdateResults(new List<int?>() { detectedValue }, fiberIndex);
                    }
                    // A single report after the loop carries the whole updated polarity result.
                    ptmResultsProgress.Report(testStateInformation.PolarityResult);
                }
            }

            if (testStateInformation.TestBlockHasILRL)
            {
                if (previousDUTResults.ILRLResults?.FiberMeasurements != null)
                {
                    // The converter builds runner results against this test block, replacing any
                    // IL/RL results already held.
                    testStateInformation.FullILRLResults = serverResultsToRunnerResultsConverter.ConvertResults(previousDUTResults.ILRLResults, testStateInformation.TestBlock);

                    foreach (var result in testStateInformation.FullILRLResults.Results)
                    {
                        rlmResultsProgress.Report(result);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first testing state for the next cable. Queued polarity cables are served
        /// before cables in CablesTestQueue, and the dequeued index becomes the current CableIndex.
        /// </summary>
        private ETestState GetNextState(TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress)
        {
            if (testStateInformation.PolarityCablesTestQueue.Count > 0)
            {
                testStateInformation.CableIndex = testStateInformation.PolarityCablesTestQueue.Dequeue();
                runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                return ETestState.TestPolarity;
            }
            else
            {
                // Whenever the polarity queue is empty, CablesTestQueue must hold an entry here,
                // because Queue.Dequeue throws InvalidOperationException on an empty queue.
                testStateInformation.CableIndex = testStateInformation.CablesTestQueue.Dequeue();
                // A normal device measurement goes to PreTestRealTime without reporting a running
                // status here. Reference mode and retests-only mode report running status and go
                // to ConfigureReference.
                if (testStateInformation.MeasurementMode != EMeasurementMode.Reference && !testStateInformation.RetestsOnlyMode)
                {
                    return ETestState.PreTestRealTime;
                }
                else
                {
                    runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                    // Reference mode prompts normally, while retests-only mode forces the prompt.
                    testStateInformation.PromptMode = testStateInformation.MeasurementMode == EMeasurementMode.Reference ? EPromptMode.Normal : EPromptMode.ForcePrompt;
                    return ETestState.ConfigureReference;
                }
            }
        }
    }
}
