/*
 * Builds the end-of-block summary for a test run and turns the user's choice into the next test
 * state. It first works out pass or fail for each polarity cable, then for each
 * insertion/return-loss cable, because polarity failures under integrated polarity count as cable
 * failures. From those results it picks the retry actions to offer and reports a finished status.
 * It then waits for an action from the action buffer, fills the retest queues on the shared
 * TestStateInformation, and sends control to polarity testing, cable testing or cleanup. The
 * retryable index lists stay readable afterwards through two properties.
 */
using Cybevel.Core.Utility;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components;

/// <summary>
/// Runner for the TestSummary state; it keeps no per-block data except the two retryable lists,
/// which are rebuilt on every call.
/// </summary>
internal class TestSummaryStateActionsRunner : IStateActionsRunner
{
    /// <summary>
    /// Gives access to the current runner core (cancellation, status reporting) and to the queue of
    /// user-chosen actions.
    /// </summary>
    private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

    /// <summary>
    /// Used only on RetryFailed, to decide per cable whether polarity is retested with it and which
    /// fibers to retest.
    /// </summary>
    private readonly CableTestProcessor cableTestProcessor;
    private readonly PolarityResultsProcessor polarityResultsProcessor;
    public TestSummaryStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, CableTestProcessor cableTestProcessor, PolarityResultsProcessor polarityResultsProcessor)
    {
        this.runnerComponentsProvider = runnerComponentsProvider;
        this.cableTestProcessor = cableTestProcessor;
        this.polarityResultsProcessor = polarityResultsProcessor;
    }

    public ETestState TestState => ETestState.TestSummary;

    /// <summary>
    /// Zero-based cable indices from the latest summary; reset to empty on each call, so it stays
    /// empty for blocks without ILRL.
    /// </summary>
    public IReadOnlyList<int> RetryableCables { get; private set; }

    /// <summary>
    /// Zero-based polarity cable indices from the latest summary; stays empty when polarity is
    /// integrated into the ILRL test.
    /// </summary>
    public IReadOnlyList<int> RetryablePolarityCables { get; private set; }

    /// <summary>
    /// Returns Cleanup on cancellation or End, TestPolarity when a polarity cable is queued, and
    /// TestCable otherwise.
    /// </summary>
    public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm, IPTM ptm, TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> rlmResultsProgress, IProgress<IPolarityResult> ptmResultsProgress, CancellationToken cancellationToken)
    {
        List<CableResult> cableResults = null;
        List<CableResult> failedCableResults = new List<CableResult>();
        List<PolarityCableResult> polarityCableResults = null;
        List<PolarityCable> polarityCableTestInformation = new List<PolarityCable>();
        List<CableTestInformation> cableTestInformation = new List<CableTestInformation>();
        // Only the first procedure is read; its AllowableRetryCount (-1 means unlimited) and
        // RetryFailedChannels drive every retry decision below.
        TestProcedure testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];

        if (this.runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
        {
            return ETestState.Cleanup;
        }
        // Summary screens run in retests-only mode until RetryAll switches it back off.
        testStateInformation.RetestsOnlyMode = true;

        if (this.runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
        {
            return ETestState.Cleanup;
        }
        List<ETestBlockAction> availableActions;
        // RetryAll is withheld only for an ILRL block with a finite limit where some cable has
        // reached it; for example limit 2 with retry counts {A:1, B:2} hides it because B is at 2.
        if (!testStateInformation.TestBlockHasILRL || testProcedure.AllowableRetryCount == -1 || !testStateInformation.CableRetryCountLookup.Any(kvp => kvp.Value >= testProcedure.AllowableRetryCount))
        {
            availableActions = new List<ETestBlockAction>() { ETestBlockAction.RetryAll };
        }
        else
        {
            availableActions = new List<ETestBlockAction>();
        }

        // Holds zero-based indices of cables whose integrated polarity failed; it stays empty
        // unless polarity is integrated.
        HashSet<int> cablesWithFailedIntegratedPolarity = new HashSet<int>();
        this.RetryablePolarityCables = new List<int>();

        if (testStateInformation.TestBlockHasPolarity)
        {
            // Each polarity cable owns a contiguous slice of the mapping results, starting at
            // Offset with NumberOfFibers entries (Offset 12, 12 fibers gives entries 12 to 23). It
            // passes only if every fiber passed, and a null Passed counts as a failure.
            Dictionary<PolarityCable, bool> polarityCableToPassedMap = testStateInformation.PolarityStructure.ToDictionary(polarityCable => polarityCable, polarityCable => testStateInformation.PolarityResult.MappingResults.Skip(polarityCable.Offset).Take(polarityCable.NumberOfFibers).All(fiberResult => fiberResult.Passed.GetValueOrDefault()));

            // Standalone polarity gets its own per-cable retry; integrated polarity instead marks
            // the matching ILRL cable as failed.
            if (testStateInformation.IntegratedPolarityTest is false)
            {
                this.RetryablePolarityCables = this.DetermineRetryablePolarityCables(testProcedure, testStateInformation.PolarityStructure, polarityCableToPassedMap);

                if (this.RetryablePolarityCables.Any())
                {
                    availableActions.Add(ETestBlockAction.RetryPolarity);
                }
            }
            else
            {
                // Index - 1 converts the one-based cable Index to the zero-based position used by
                // the ILRL cable lists.
                cablesWithFailedIntegratedPolarity = polarityCableToPassedMap.Where(kvp => kvp.Value is false).Select(kvp => kvp.Key.Index - 1).ToHashSet();
            }

            // Built even under integrated polarity, where the empty retryable list marks no
            // polarity cable as retryable.
            polarityCableResults = this.BuildPolarityCableResults(testStateInformation.PolarityStructure, polarityCableToPassedMap, this.RetryablePolarityCables);
        }

        this.RetryableCables = new List<int>();

        if (testStateInformation.TestBlockHasILRL)
        {
            // Per-cable retry counts as run when there are several cables, or when a combined
            // block runs polarity before ILRL. Otherwise RetryCable is not offered even if cables
            // are retryable.
            bool executedILRL = testStateInformation.TestStructure.Count != 1 || testStateInformation.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL && testStateInformation.TestBlock.Type == ETestBlockType.PolarityAndILRL;
            // A cable passes unless a result for one of its fiber names failed, so a cable with no
            // matching results counts as passed.
            Dictionary<Cable, bool> cableToSpecificationsPassedMap = testStateInformation.TestStructure.ToDictionary(cable => cable, cable => !testStateInformation.FullILRLResults.Results.Where(testResult => cable.Fibers.Any(fiber => fiber.Name == testResult.Fiber)).Any(testResult => !testResult.Passed));
            Dictionary<Cable, bool> cableToAdvancedSpecificationsPassedMap = testStateInformation.TestStructure.ToDictionary(cable => cable, cable => !testStateInformation.FullILRLResults.Results.Where(testResult => cable.Fibers.Any(fiber => fiber.Name == testResult.Fiber)).Any(testResult => !testResult.AdvancedSpecificationsPassed));

            // With a finite limit, at least one cable must still be below it; otherwise
            // RetryableCables stays empty.
            if (testProcedure.AllowableRetryCount == -1 || testStateInformation.CableRetryCountLookup.Any(kvp => kvp.Value < testProcedure.AllowableRetryCount))
            {

                this.RetryableCables = this.DetermineRetryableCables(testProcedure, testStateInformation.TestStructure, testStateInformation.CableRetryCountLookup, cableToSpecificationsPassedMap, cableToAdvancedSpecificationsPassedMap, cablesWithFailedIntegratedPolarity);

                if (this.RetryableCables.Any() && executedILRL)
                {
                    availableActions.Add(ETestBlockAction.RetryCable);
                }
            }

            cableResults = this.BuildCableResults(testStateInformation.TestStructure, cableToSpecificationsPassedMap, cableToAdvancedSpecificationsPassedMap, this.RetryableCables);

            // A cable counts as failed when it fails its specifications, its advanced
            // specifications or its integrated polarity.
            failedCableResults = cableResults.Where(cableResult => !cableResult.Passed || !cableResult.AdvancedSpecificationsPassed || cablesWithFailedIntegratedPolarity.Contains(cableResult.Cable.Index - 1)).ToList();
        }

        // Because && binds tighter than ||, this reads as (polarity block and polarity failed) or
        // any failed cable. RetryFailed is then offered only if no failed cable has CanRetry
        // false.
        if (testStateInformation.TestBlockHasPolarity && !testStateInformation.PolarityResult.Passed.GetValueOrDefault() || failedCableResults.Any())
        {
            if (!failedCableResults.Any(cableResult => !cableResult.CanRetry))
            {
                availableActions.Add(ETestBlockAction.RetryFailed);
            }
        }
        // End and Abort are always offered, after any retry actions.
        availableActions.Add(ETestBlockAction.End);
        availableActions.Add(ETestBlockAction.Abort);

        FinishedStatus finishedStatus;
        // The status type follows the block type; the last branch covers polarity-only blocks,
        // where cableResults is still null.
        if (testStateInformation.TestBlock.Type == ETestBlockType.PolarityAndILRL)
        {
            finishedStatus = new FinishedStatusWithCableAndPolarityResults(cableResults, polarityCableResults, testStateInformation.FinishedStatusSource, availableActions);
        }
        else if (testStateInformation.TestBlock.Type == ETestBlockType.ILRL)
        {
            finishedStatus = new FinishedStatusWithCableResults(cableResults, testStateInformation.FinishedStatusSource, availableActions);
        }
        else
        {
            finishedStatus = new FinishedStatusWithPolarityResults(polarityCableResults, testStateInformation.FinishedStatusSource, availableActions);
        }

        this.runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, finishedStatus);

        IReadOnlyList<Fiber> fibersToTest;
        bool testingCablePolarity;
        // Waits until an action is queued, which is how the user's choice on the summary comes
        // back to the runner.
        ITestBlockAction nextAction = await this.runnerComponentsProvider.CurrentActionBuffer.DequeueAsync();

        // Checked again because cancellation may arrive while waiting for the action.
        if (this.runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
        {
            return ETestState.Cleanup;
        }

        switch (nextAction.Action)
        {
            case ETestBlockAction.RetryAll:

                // RetryAll drops all previous results and retests every cable on all of its fibers
                // from the start of the sequence.
                testStateInformation.RetestFailedOnly = false;
                testStateInformation.RetestsOnlyMode = false;
                testStateInformation.ClearILRLResults();

                if (testStateInformation.TestBlockHasPolarity)
                {
                    testStateInformation.PolarityResult.ClearResults();
                    // Device mapping output is cleared only when a polarity device of that kind
                    // reports mapping still in progress.
                    if (ptm is IRDP rdp && rdp.GetMappingInProgress())
                    {
                        rdp.ClearOutputMappingData();
                    }
                }
                testStateInformation.ResetTestSequence();
                if (testStateInformation.TestBlockHasILRL)
                {
                    cableTestInformation = testStateInformation.TestStructure.Select(cable => new CableTestInformation(cable, cable.Fibers)).ToList();
                }

                if (testStateInformation.TestBlockHasPolarity)
                {
                    polarityCableTestInformation = testStateInformation.PolarityStructure.ToList();
                }

                // An empty action list is reported, so no actions are offered while testing runs.
                var restartStatus = new TestingDUTStatus(cableTestInformation, polarityCableTestInformation, testStateInformation.MeasurementMode, new List<ETestBlockAction>());
                this.runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, restartStatus);

                break;
            case ETestBlockAction.RetryFailed:

                testStateInformation.RetestFailedOnly = true;

                // Failed polarity cables get their own queue entries only when polarity is not
                // tested together with ILRL. Otherwise they are retested through the cable path
                // below.
                if (testStateInformation.TestBlockHasPolarity && (!testStateInformation.TestBlockHasILRL || !testStateInformation.TestBlock.TestPlanPolarityWithILRL))
                {
                    foreach (PolarityCable polarityCable in polarityCableResults.Where(polarityCableResult => polarityCableResult.Passed is false).Select(polarityCableResult => polarityCableResult.PolarityCable))
                    {
                        testStateInformation.PolarityCablesTestQueue.Enqueue(polarityCable.Index - 1);
                        polarityCableTestInformation.Add(polarityCable);
                    }
                }

                foreach (Cable cable in failedCableResults.Select(cableResult => cableResult.Cable))
                {
                    testStateInformation.CablesTestQueue.Enqueue(cable.Index - 1);

                    // Decides per failed cable whether its polarity is retested along with it;
                    // when it is, the matching polarity cable is added to the status at 208.
                    testingCablePolarity = this.cableTestProcessor.DetermineIfTestingPolarityCable(cable.Index - 1, testStateInformation.PolarityStructure, testStateInformation.IntegratedPolarityTest);

                    // With RetestFailedOnly set, the processor picks the subset of the cable's
                    // fibers to retest from the previous results.
                    fibersToTest = this.cableTestProcessor.DetermineCableFibersToTest(cable,
                                testStateInformation.FullILRLResults, testStateInformation.PolarityResult, testStateInformation.MeasurementMode, testStateInformation.RetestFailedOnly, testingCablePolarity, testStateInformation.ReferenceILOnly, rlm as IRDSP);

                    cableTestInformation.Add(new CableTestInformation(cable, fibersToTest));

                    if (testingCablePolarity)
                    {
                        polarityCableTestInformation.Add(testStateInformation.PolarityStructure[cable.Index - 1]);
                    }
                }

                TestingDUTStatus retryFailedStatus = new TestingDUTStatus(cableTestInformation, polarityCableTestInformation, testStateInformation.MeasurementMode, new List<ETestBlockAction>());
                this.runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, retryFailedStatus);

                break;
            case ETestBlockAction.RetryPolarity:

                testStateInformation.RetestFailedOnly = false;
                // The polarity cable index comes from the action itself, not from the retryable
                // list computed above.
                int polarityCableIndex = (nextAction as RetryPolarityAction).PolarityCableIndex;

                testStateInformation.PolarityCablesTestQueue.Enqueue(polarityCableIndex);

                break;
            case ETestBlockAction.RetryCable:

                // A single-cable retry retests only failing channels when the procedure says so,
                // and the whole cable otherwise.
                testStateInformation.RetestFailedOnly = testProcedure.RetryFailedChannels;

                int cableIndex = (nextAction as RetryCableAction).CableIndex;

                testStateInformation.CablesTestQueue.Enqueue(cableIndex);

                break;
            case ETestBlockAction.End:
                return ETestState.Cleanup;
        }

        // Queued polarity cables are handled before queued ILRL cables. Each retest forces the
        // operator prompt before measuring.
        if (testStateInformation.PolarityCablesTestQueue.Count > 0)
        {
            testStateInformation.CableIndex = testStateInformation.PolarityCablesTestQueue.Dequeue();

            testStateInformation.PromptMode = EPromptMode.ForcePrompt;

            return ETestState.TestPolarity;
        }

        // Every action that reaches this point expects at least one cable in the queue.
        testStateInformation.CableIndex = testStateInformation.CablesTestQueue.Dequeue();

        testStateInformation.PromptMode = EPromptMode.ForcePrompt;

        return ETestState.TestCable;
    }

    /// <summary>
    /// Returns zero-based list positions. With an unlimited limit every cable qualifies; otherwise
    /// only cables below the limit do, located by their list position via IndexOf.
    /// RetryFailedChannels then keeps only failed cables; for example limit 3, counts {c0:3, c1:1}
    /// and c1 failing gives [1].
    /// </summary>
    private List<int> DetermineRetryableCables(TestProcedure testProcedure, IReadOnlyList<Cable> cables, Dictionary<Cable, int> cableRetryCountLookup, Dictionary<Cable, bool> cableToSpecificationsPassedMap, Dictionary<Cable, bool> cableToAdvancedSpecificationsPassedMap, HashSet<int> cablesWithFailedIntegratedPolarity)
    {
        List<int> retryableCables = new List<int>();
        if (testProcedure.AllowableRetryCount == -1)
        {
            for (int cableIndex = 0; cableIndex < cables.Count(); cableIndex++)
            {
                retryableCables.Add(cableIndex);
            }
        }
        else
        {
            // The order follows the enumeration of the retry-count dictionary, not the cable
            // order.
            retryableCables = cableRetryCountLookup.Where(kvp => kvp.Value < testProcedure.AllowableRetryCount).Select(kvp => cables.IndexOf(kvp.Key)).ToList();
        }

        if (testProcedure.RetryFailedChannels)
        {
            retryableCables = retryableCables.Where(cableIndex => cableToSpecificationsPassedMap[cables[cableIndex]] is false || cableToAdvancedSpecificationsPassedMap[cables[cableIndex]] is false || cablesWithFailedIntegratedPolarity.Contains(cableIndex)).ToList();
        }

        return retryableCables;
    }

    /// <summary>
    /// CanRetry is matched by Index - 1, which assumes a cable's one-based Index equals its
    /// position in the list plus one.
    /// </summary>
    private List<CableResult> BuildCableResults(IReadOnlyList<Cable> cables, Dictionary<Cable, bool> cableToSpecificationsPassedMap, Dictionary<Cable, bool> cableToAdvancedSpecificationsPassedMap, IReadOnlyList<int> retryableCables)
    {
        return cables.Select(cable => new CableResult(cable, cableToSpecificationsPassedMap[cable], cableToAdvancedSpecificationsPassedMap[cable], retryableCables.Contains(cable.Index - 1))).ToList();
    }

    /// <summary>
    /// Polarity cables have no retry limit, so every index qualifies unless RetryFailedChannels
    /// narrows the list to failed cables.
    /// </summary>
    private List<int> DetermineRetryablePolarityCables(TestProcedure testProcedure, IReadOnlyList<PolarityCable> polarityCables, Dictionary<PolarityCable, bool> polarityCableToPassedMap)
    {
        List<int> retryablePolarityCables = new List<int>();

        for (int polarityCableIndex = 0; polarityCableIndex < polarityCables.Count(); polarityCableIndex++)
        {
            retryablePolarityCables.Add(polarityCableIndex);
        }

        if (testProcedure.RetryFailedChannels)
        {
            retryablePolarityCables = retryablePolarityCables.Where(cableIndex => polarityCableToPassedMap[polarityCables[cableIndex]] is false).ToList();
        }

        return retryablePolarityCables;
    }

    private List<PolarityCableResult> BuildPolarityCableResults(IReadOnlyList<PolarityCable> polarityCables, Dictionary<PolarityCable, bool> polarityCableToPassedMap, IReadOnlyList<int> retryablePolarityCables)
    {
        // As with ILRL cables, Index - 1 is matched against the zero-based retryable positions.
        return polarityCables.Select(polarityCable => new PolarityCableResult(polarityCable, polarityCableToPassedMap[polarityCable], retryablePolarityCables.Contains(polarityCable.Index - 1))).ToList();
    }
}
