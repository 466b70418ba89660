/*
 * Sends pending polarity results to the server, then decides where the test goes next. Results are
 * built and sent only when UnreportedPolarityResults is set and at least one mapping result has a
 * pass/fail value. A send failure prompts the operator, and Abort leads to Cleanup. Routing then
 * checks, in order: internal cancellation (ReportILRL if IL/RL results are still unreported,
 * otherwise Cleanup), cables still queued (TestCable with the next cable), a plan that pairs
 * polarity with IL/RL (ReportILRL), and otherwise TestSummary.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class ReportPolarityStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> serverPTMResultsBuilder;

        public ReportPolarityStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> serverPTMResultsBuilder)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.serverPTMResultsBuilder = serverPTMResultsBuilder;
        }

        public ETestState TestState => ETestState.ReportPolarity;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm, IPTM ptm, TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress,
            IProgress<IReadingResult> rlmResultsProgress, IProgress<IPolarityResult> ptmResultsProgress, CancellationToken cancellationToken)
        {
            bool retrySendResults = true;
            int cableIndex;

            TestBlock serverTestBlock;

            if (testStateInformation.TestBlock is CompositeTestBlock compositePTMTestBlock)
            {
                // First throws InvalidOperationException if the composite block has no Polarity
                // sub-block.
                serverTestBlock = compositePTMTestBlock.TestBlocks.First(subTestBlock => subTestBlock.Type == ETestBlockType.Polarity);
            }
            else
            {
                serverTestBlock = testStateInformation.TestBlock;
            }

            ServerPolarityResults serverPolarityResults;

            if (testStateInformation.UnreportedPolarityResults)
            {
                // Example: when every mapping result has Passed set to null, nothing is sent and
                // UnreportedPolarityResults stays set.
                if (testStateInformation.PolarityResult.MappingResults.Any(result => result.Passed != null)) // polarity testing has been performed; it's not disabled nor skipped
                {
                    serverPolarityResults = serverPTMResultsBuilder.BuildResults(ptm, testStateInformation.DUTSerialNumber, serverTestBlock, testStateInformation.CustomFields, testStateInformation.PolarityResult);
                    retrySendResults = true;

                    while (retrySendResults)
                    {
                        try
                        {
                            await runnerComponentsProvider.CurrentXNS.SendServerPolarityResults(serverPolarityResults);

                            // Cleared only after a successful send; each retry resends the results
                            // built above.
                            testStateInformation.UnreportedPolarityResults = false;

                            retrySendResults = false;
                        }
                        catch (Exception e)
                        {
                            ITestBlockAction actionReceived;

                            if (e.InnerException != null)
                            {
                                actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(
                                    runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not send polarity results to the server. Error: {0}. Inner Error: {1}.",
                                    e.Message, e.InnerException.Message), testBlockStatusProgress);
                            }
                            else
                            {
                                actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(
                                    runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Could not send polarity results to the server. Error: {0}.",
                                    e.Message), testBlockStatusProgress);
                            }

                            if (actionReceived.Action == ETestBlockAction.Abort)
                            {
                                return ETestState.Cleanup;
                            }

                            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                        }
                    }
                }
            }

            // Cancellation is checked before the cable queue, so unreported IL/RL results are sent
            // before cleanup even when cables are still queued.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                if (testStateInformation.UnreportedILRLResults)
                {
                    return ETestState.ReportILRL;
                }
                else
                {
                    return ETestState.Cleanup;
                }
            }
            else if (testStateInformation.CablesTestQueue.Count > 0)
            {
                // Takes the next cable index off the queue; each dequeue sends exactly one cable
                // to TestCable.
                cableIndex = testStateInformation.CablesTestQueue.Dequeue();

                // A prompt is forced when polarity runs before IL/RL, except on an IRDSP device
                // whose next cable is the one already selected. Example: with CableIndex 2, a next
                // index of 2 on an IRDSP skips the forced prompt, but a next index of 3 does not.
                // When no prompt is forced, PromptMode is left as it was.
                bool continueRunningSelectCablePromptScreen = testStateInformation.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL;

                if (ptm is IRDSP && testStateInformation.CableIndex == cableIndex)
                {
                    continueRunningSelectCablePromptScreen = false;
                }

                if (continueRunningSelectCablePromptScreen)
                {
                    testStateInformation.PromptMode = EPromptMode.ForcePrompt;
                }

                // CableIndex is updated only after the comparison above, which needs the previous
                // value.
                testStateInformation.CableIndex = cableIndex;

                runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);

                return ETestState.TestCable;
            }
            else if (testStateInformation.TestBlock.TestPlanPolarityWithILRL)
            {
                // With no cables left in a plan that pairs polarity with IL/RL, the IL/RL results
                // are reported next.
                return ETestState.ReportILRL;
            }

            // Reached only when there was no cancellation, no cable is queued and the plan does
            // not pair polarity with IL/RL.
            testStateInformation.FinishedStatusSource = EFinishedStatusSource.Test;

            return ETestState.TestSummary;
        }
    }
}
