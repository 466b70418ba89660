/*
 * Sends finished IL/RL results to the server and, when a legacy database is configured, to that
 * database too, then picks the next test state. The ILRL sub-block of a composite block, or the
 * block itself, is given to two result builders with the same inputs. Both results are built once
 * before sending, so each retry resends the same objects. A send failure asks the operator whether
 * to abort, which leads to Cleanup, or retry. Success leads to TestSummary, or to Cleanup when the
 * internal token has been cancelled.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class ReportILRLStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        /// <summary>
        /// Both builders produce the same result type from the same inputs; the first feeds the
        /// server send and the second the legacy database send.
        /// </summary>
        private readonly IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> serverResultsBuilder;
        private readonly IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> legacyResultsBuilder;

        public ReportILRLStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider,
            IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> serverResultsBuilder,
            IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> legacyResultsBuilder)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.serverResultsBuilder = serverResultsBuilder;
            this.legacyResultsBuilder = legacyResultsBuilder;
        }

        public ETestState TestState => ETestState.ReportILRL;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm, IPTM ptm, TestStateInformation testStateInformation,
            IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> rlmResultsProgress, IProgress<IPolarityResult> ptmResultsProgress, CancellationToken cancellationToken)
        {
            TestBlock serverTestBlock;

            if (testStateInformation.TestBlock is CompositeTestBlock compositeRLMTestBlock)
            {
                // First throws InvalidOperationException if the composite block has no ILRL
                // sub-block.
                serverTestBlock = compositeRLMTestBlock.TestBlocks.First(subTestBlock => subTestBlock.Type == ETestBlockType.ILRL);
            }
            else
            {
                serverTestBlock = testStateInformation.TestBlock;
            }

            ServerRLMResults serverResults = serverResultsBuilder.BuildResults(rlm, testStateInformation.DUTSerialNumber, serverTestBlock, testStateInformation.CustomFields,
                testStateInformation.FullILRLResults);

            ServerRLMResults legacyResults = legacyResultsBuilder.BuildResults(rlm, testStateInformation.DUTSerialNumber, serverTestBlock, testStateInformation.CustomFields,
                testStateInformation.FullILRLResults);

            bool retrySendResults = true;

            while (retrySendResults)
            {
                try
                {
                    await runnerComponentsProvider.CurrentXNS.SendServerRLMResults(serverResults);

                    // The flag is cleared as soon as the server accepts the results, before the
                    // legacy send. If the legacy send fails and the operator retries, the server
                    // results are sent again as well.
                    testStateInformation.UnreportedILRLResults = false;

                    if (runnerComponentsProvider.CurrentRunnerCoreWithLegacySupport.LegacyDatabase != null)
                    {
                        await runnerComponentsProvider.CurrentRunnerCoreWithLegacySupport.LegacyDatabase.SendServerRLMResults(testStateInformation.TestPlan, serverTestBlock,
                            testStateInformation.FullILRLResults, legacyResults);
                    }

                    retrySendResults = false;
                }
                catch (Exception e)
                {
                    ITestBlockAction actionReceived;

                    // The inner exception's message is added to the localized text only when there
                    // is one.
                    if (e.InnerException != null)
                    {
                        actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(
                            runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not send results to the server. Error: {0}. Inner Error: {1}.",
                            e.Message, e.InnerException.Message), testBlockStatusProgress);
                    }
                    else
                    {
                        actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(
                            runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not send results to the server. Error: {0}.",
                            e.Message), testBlockStatusProgress);
                    }

                    if (actionReceived.Action == ETestBlockAction.Abort)
                    {
                        // Aborting leaves UnreportedILRLResults set if the server send was the
                        // part that failed.
                        return ETestState.Cleanup;
                    }

                    runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                }
            }

            // Set once sending succeeds, whichever state follows.
            testStateInformation.FinishedStatusSource = EFinishedStatusSource.Test;

            // A cancellation raised during sending is only noticed here, after the results have
            // gone out.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }

            return ETestState.TestSummary;
        }
    }
}
