using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Exceptions;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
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
    /// <summary>
    /// Class for running the TestPolarity state
    /// </summary>
    internal class TestPolarityStateActionsRunner : IStateActionsRunner
    {
        /// <summary>
        /// Provides all the components needed for test runner
        /// </summary>
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

        /// <summary>
        /// Polarity core
        /// </summary>
        private readonly PolarityCore polarityCore;

        /// <summary>
        /// Real-time actions runner.
        /// </summary>
        private readonly RealTimeActionsRunner realTimeActionsRunner;

        /// <summary>
        /// PTM results builder
        /// </summary>
        private readonly IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> serverPTMResultsBuilder;

        /// <summary>
        /// Polarity results processor
        ///      - processes results from Polarity Core to update the polarity results
        ///      - primarily exists to faciliate testability of the test runner
        /// </summary>
        private readonly PolarityResultsProcessor polarityResultsProcessor;

        /// <summary>
        /// Retry count
        /// </summary>
        private int retryCount;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="runnerComponentsProvider">Runner components provider, allows support for legacy runner</param>
        /// <param name="polarityCore">Polarity core</param>
        /// <param name="realTimeActionsRunner">Real-time actions runner</param>
        /// <param name="serverPTMResultsBuilder">PTM results builder</param>
        /// <param name="polarityResultsProcessor">Polarity results processor</param>
        public TestPolarityStateActionsRunner(
            IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider,
            PolarityCore polarityCore,
            RealTimeActionsRunner realTimeActionsRunner,
            IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> serverPTMResultsBuilder,
            PolarityResultsProcessor polarityResultsProcessor
            )
        {
            this.runnerComponentsProvider = runnerComponentsProvider;

            this.polarityCore = polarityCore;

            this.realTimeActionsRunner = realTimeActionsRunner;

            this.serverPTMResultsBuilder = serverPTMResultsBuilder;

            this.polarityResultsProcessor = polarityResultsProcessor;
        }

        /// <summary>
        /// Test state
        /// </summary>
        public ETestState TestState => ETestState.TestPolarity;

        /// <summary>
        /// Runs state actions
        /// </summary>
        /// <param name="rlm">Return loss meter being used in the test</param>
        /// <param name="ptm">Polarity meter being used in the test</param>
        /// <param name="testStateInformation">Test state information</param>
        /// <param name="testBlockStatusProgress">Test block status progress</param>
        /// <param name="rlmResultsProgress">RLM result progress</param>
        /// <param name="ptmResultsProgress">PTM result progress</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Next test state</returns>
        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(
            IRLM rlm,
            IPTM ptm,
            TestStateInformation testStateInformation,
            IProgress<ITestBlockStatus> testBlockStatusProgress,
            IProgress<IReadingResult> rlmResultsProgress,
            IProgress<IPolarityResult> ptmResultsProgress,
            CancellationToken cancellationToken
            )
        {
            // CableIndex indexes PolarityStructure here, so it must already point at a polarity
            // cable; the lookup throws if the cable is missing from PolarityCableRetryCountLookup,
            // which is only built when PolarityStructure is non-empty.
            var polarityCable = testStateInformation.PolarityStructure[testStateInformation.CableIndex];
            retryCount = testStateInformation.PolarityCableRetryCountLookup[polarityCable];

            // In retests-only mode the running status is reported once before the per-cable
            // status, and once more before the measurement further down.
            if (testStateInformation.RetestsOnlyMode)
            {
                runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
            }

            testBlockStatusProgress.Report(new TestingPolarityCableStatus(polarityCable, runnerComponentsProvider.CurrentRunnerCore.AvailableActions));

            // ForcePrompt is set on reload, so after resuming the operator is asked to connect the
            // cable before polarity runs again.
            if (testStateInformation.PromptMode == EPromptMode.ForcePrompt)
            {
                // Only Continue and Abort are offered; the message names both the cable and the
                // polarity meter so the operator knows which connection to make.
                var status = new PausedStatus(
                    new List<ETestBlockAction> { ETestBlockAction.Continue, ETestBlockAction.Abort },
                    new List<string>(),
                    "",
                    null,
                    runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Connect cable {0} to {1}.", polarityCable.Name, ptm.Name),
                    false);

                // The real-time loop runs on the return loss meter with the first procedure while
                // waiting for the operator's action, so live readings keep flowing during the
                // prompt.
                await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testStateInformation.TestBlock.Specification.Procedures[0], testStateInformation.FiberToOpticalPathMap, status, true, testBlockStatusProgress, rlmResultsProgress, cancellationToken);

                // An abort chosen at the prompt shows up through the runner core's internal token,
                // not the token passed in, so that token is the one checked here.
                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return ETestState.HandleAbort;
                }
            }

            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);

            // The measurement is cancelled through the internal token, which is checked again
            // below to tell an abort apart from a finished cable.
            await TestPolarityAsync(ptm, testStateInformation, testStateInformation.DUTSerialNumber, testStateInformation.TestBlock, polarityCable, testStateInformation.CustomFields, testStateInformation.PolarityResult, testBlockStatusProgress, ptmResultsProgress, cancellationToken);

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.HandleAbort;
            }

            // Every path that is not an abort ends the cable here, including a polarity mapping
            // failure, which is left in PolarityAnalysisException for later states.
            return ETestState.PolarityCableFinished;
        }

        /// <summary>
        /// Tests polarity
        /// </summary>
        /// <param name="ptm">Polarity meter being used in the test</param>
        /// <param name="testStateInformation">Test state information</param>
        /// <param name="dutSerialNumber">DUT serial number</param>
        /// <param name="testBlock">Test block</param>
        /// <param name="polarityCable">Polarity cable to test</param>
        /// <param name="customFields">Custom fields</param>
        /// <param name="fullPolarityResults">Results being used to track the state of the test</param>
        /// <param name="testBlockStatusProgress">Progress for test block status</param>
        /// <param name="ptmResultsProgress">Progress for PTM polarity results</param>
        /// <param name="cancellationToken">Cancellation token</param>        
        private async Task TestPolarityAsync(
            IPTM ptm,
            TestStateInformation testStateInformation,
            string dutSerialNumber,
            TestBlock testBlock,
            PolarityCable polarityCable,
            IEnumerable<CustomFieldValue> customFields,
            PolarityResult fullPolarityResults,
            IProgress<ITestBlockStatus> testBlockStatusProgress,
            IProgress<IPolarityResult> ptmResultsProgress,
            CancellationToken cancellationToken
            )
        {
            // The loop repeats only through the general exception handler, when the operator does
            // not choose Abort.
            var retryPolarity = true;

            while (retryPolarity)
            {
                try
                {
                    var ptmResults = await polarityCore.RunPolarityAsync(ptm, testBlock.Specification.Procedures[0], polarityCable, testBlockStatusProgress, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

                    // Results are merged and reported before the unreported flag is set, so the
                    // flag is only raised for results that were actually processed.
                    polarityResultsProcessor.UpdatePolarityCableResultsAndReport(fullPolarityResults, polarityCable, ptmResults, ptmResultsProgress);

                    testStateInformation.UnreportedPolarityResults = true;

                    retryPolarity = false;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop without clearing results; the caller sees the
                    // internal token and moves to HandleAbort.
                    retryPolarity = false;
                }
                catch (PolarityMappingFailedException e)
                {
                    // A mapping failure is not retried, because repeating the measurement would
                    // give the same mapping. The cable's fibres are cleared so no partial results
                    // stay behind.
                    retryPolarity = false;

                    testStateInformation.PolarityAnalysisException = e;

                    // Clears only this cable's slice of the full results, from Offset for
                    // NumberOfFibers fibres.
                    fullPolarityResults.ClearResults(polarityCable.Offset, polarityCable.NumberOfFibers);
                }
                catch (Exception e)
                {
                    // Results are cleared before asking the operator, so both a retry and an abort
                    // start from an empty slice for this cable.
                    fullPolarityResults.ClearResults(polarityCable.Offset, polarityCable.NumberOfFibers);

                    if ((await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(e, testBlockStatusProgress)).Action == ETestBlockAction.Abort)
                    {
                        retryPolarity = false;
                    }
                    else
                    {
                        // Any action other than Abort loops and measures the same cable again.
                        runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                    }
                }
            }
        }
    }
}
