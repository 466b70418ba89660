/*
 * Runs the real-time preview that comes before cable testing and waits for the user to act. It
 * builds a WaitingForStart real-time status from the first structure's fibers, starting on its
 * first fiber with that fiber's optical path. It then hands the status to the real-time runner,
 * which waits for an action, and cleans up the real-time mode afterwards. Internal cancellation
 * after either call leads to Cleanup, and otherwise the machine moves to TestCable.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class PreTestRealTimeStateActionsRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly RealTimeActionsRunner realTimeActionsRunner;

        public PreTestRealTimeStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, RealTimeActionsRunner realTimeActionsRunner)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.realTimeActionsRunner = realTimeActionsRunner;
        }

        public ETestState TestState => ETestState.PreTestRealTime;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(
            IRLM rlm,
            IPTM ptm,
            TestStateInformation testStateInformation,
            IProgress<ITestBlockStatus>? testBlockStatusProgress,
            IProgress<IReadingResult>? rlmResultsProgress,
            IProgress<IPolarityResult>? ptmResultsProgress,
            CancellationToken cancellationToken)
        {
            // NOTE: in this section of the code, we assume there is only one procedure but multiple structures
            TestProcedure initialTestProcedure = testStateInformation.TestBlock.Specification.Procedures[0];

            // The first structure must have at least one fiber, since First throws on an empty
            // sequence.
            string initialFiber = testStateInformation.TestStructure[0].Fibers.First().Name;
            IEnumerable<string> fiberNames = testStateInformation.TestStructure[0].Fibers.Select(fiber => fiber.Name);
            List<ETestBlockAction> actions = [ETestBlockAction.Start, ETestBlockAction.Abort];
            // ChangeFiber is offered only when there is more than one fiber to switch to.
            if (fiberNames.Count() > 1)
            {
                actions.Add(ETestBlockAction.ChangeFiber);
            }
            // The initial fiber must be a key in FiberToOpticalPathMap. The display flag is true
            // for every real-time display mode except Disabled.
            RealTimeStatus status = new RealTimeStatus(EStatus.WaitingForStart, actions, fiberNames, initialFiber, testStateInformation.FiberToOpticalPathMap[initialFiber], testStateInformation.TestBlock.RealTimeDisplayMode != ERealTimeDisplayMode.Disabled);
            await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, initialTestProcedure, testStateInformation.FiberToOpticalPathMap, status, true, testBlockStatusProgress, rlmResultsProgress, cancellationToken);

            // A cancellation during the preview skips the real-time cleanup below and goes
            // straight to Cleanup.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }

            // Real-time mode is cleaned up before cable testing starts, using the same procedure
            // that started it.
            await realTimeActionsRunner.CleanupTestRealTimeAsync(rlm, initialTestProcedure, testBlockStatusProgress, cancellationToken);
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.Cleanup;
            }
            // Running status is reported only after cleanup, just before the state moves on to
            // TestCable.
            runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);

            return ETestState.TestCable;
        }
    }
}
