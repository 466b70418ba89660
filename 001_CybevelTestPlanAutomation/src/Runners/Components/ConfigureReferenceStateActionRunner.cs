/*
 * Decides, before a cable test, whether to ask the user about redoing the reference. When the
 * first cable in the test structure has a fiber that measures IL together with something else, it
 * shows a three-choice prompt through the real-time actions runner and turns the answer into the
 * next state. Otherwise it goes straight to cable testing.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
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
    internal class ConfigureReferenceStateActionRunner : IStateActionsRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly RealTimeActionsRunner realTimeActionsRunner;

        public ConfigureReferenceStateActionRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider,
                                                   RealTimeActionsRunner realTime)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            realTimeActionsRunner = realTime;
        }

        public ETestState TestState => ETestState.ConfigureReference;

        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm,
                                                                           IPTM ptm,
                                                                           TestStateInformation testStateInformation,
                                                                           IProgress<ITestBlockStatus> testBlockStatusProgress,
                                                                           IProgress<IReadingResult> rlmResultsProgress,
                                                                           IProgress<IPolarityResult> ptmResultsProgress,
                                                                           CancellationToken cancellationToken)
        {
            // Only the first cable is inspected. A fiber with {IL, RL} triggers the prompt, while
            // one with just {IL} or just {RL} does not, because there must be more than one
            // measurement and IL must be among them.
            if (testStateInformation.TestStructure[0].Fibers.Any(fiber => fiber.Measurements.Count > 1
                && fiber.Measurements.Contains(EMeasurementType.IL)))
            {
                // The first procedure of the block's specification drives the real-time run that
                // is shown while waiting for the answer.
                var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];
                var actionToPerform = new List<ETestBlockAction>() { ETestBlockAction.Continue, ETestBlockAction.ReferenceILOnly, ETestBlockAction.Abort };
                var configureReferenceStatus = new ConfigureReferenceStatus(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Reference results already exist for the current test block. Redo reference?"), actionToPerform);

                var testAction = await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testProcedure,
                    testStateInformation.FiberToOpticalPathMap, configureReferenceStatus, true, testBlockStatusProgress, rlmResultsProgress, cancellationToken);

                // Abort jumps to Cleanup without testing. ReferenceILOnly records the choice on
                // the shared test state information and then proceeds to TestCable, as Continue
                // and any other answer also do.
                if (testAction.Action == ETestBlockAction.Abort)
                {
                    return ETestState.Cleanup;
                }
                else if (testAction.Action == ETestBlockAction.ReferenceILOnly)
                {
                    testStateInformation.ReferenceILOnly = true;
                }
            }

            return ETestState.TestCable;
        }
    }
}
