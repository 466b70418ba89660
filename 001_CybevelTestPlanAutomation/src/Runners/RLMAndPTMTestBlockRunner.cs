/*
 * Runs test blocks on a return-loss device paired with a polarity device, including composite
 * blocks that mix both kinds of measurement. The constructor wires one resettable cancellation
 * source into both the action buffer and the legacy-capable runner core, so cancelling through
 * either reaches the same token. Each public run resets the current runner core, validates the
 * plan, block, devices and inputs, then hands off to a shared RLMAndPTMRunnerCore with the core's
 * internal cancellation token. Reference runs and real-time cable runs involve only the
 * return-loss device.
 */
using Cybevel.Core.Localization;
using Cybevel.Core.Threading;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    public class RLMAndPTMTestBlockRunner : MeasurementAndPolarityTestBlockRunner<IRLM>
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly RLMAndPTMRunnerCore rlmAndPTMRunnerCore;

        private protected override IRunnerComponentsProvider RunnerComponentsProvider => runnerComponentsProvider;

        /// <summary>
        /// The server must also implement IInternalXNS, or the cast throws InvalidCastException.
        /// legacyDatabase may be omitted and is passed on as null.
        /// </summary>
        public RLMAndPTMTestBlockRunner(IXNS server, ICatalogProvider catalogProvider, MS12001Database legacyDatabase = null)
        {
            // This single token source is shared by the action buffer and the runner core, so
            // buffered actions and runs are cancelled together.
            var resettableCancellationTokenSourceProvider = new ResettableCancellationTokenSourceProvider(new ResettableCancellationTokenSource());
            var actionBufferProvider = new ActionBufferProvider(new ActionBuffer(resettableCancellationTokenSourceProvider));

            var runnerCore = new RunnerCoreWithLegacySupport(legacyDatabase, resettableCancellationTokenSourceProvider, actionBufferProvider, catalogProvider);
            runnerComponentsProvider = new RunnerComponentsWithLegacySupportProvider(runnerCore, (IInternalXNS)server, actionBufferProvider);

            rlmAndPTMRunnerCore = new RLMAndPTMRunnerCore(runnerComponentsProvider);
        }

        public override Task ReferenceTestBlockAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Reset must come first so the validation and the token read below see a fresh runner
            // state rather than one left by an earlier run.
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, testBlock);

            // Reference mode runs without the polarity device, with an empty serial number and no
            // polarity progress, so only return-loss readings are produced.
            return rlmAndPTMRunnerCore.RunTestBlockAsync(device, null, string.Empty, testPlan, testBlock, EMeasurementMode.Reference, customFields, testBlockStatusProgress, resultsProgress, null, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
        }

        public override Task RunCableRealTimeAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "")
        {
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, testBlock);

            return rlmAndPTMRunnerCore.RunCableRealTimeAsync(device, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
        }

        public override Task RunTestBlockAsync(IRLM device, IPTM secondDevice, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, IProgress<IPolarityResult> secondDeviceResultsProgress)
        {
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);

            // A composite block is validated per sub-block against the device that will run it:
            // ILRL sub-blocks against the return-loss device and Polarity sub-blocks against the
            // polarity device. Sub-blocks of any other type are not checked here.
            var compositeTestBlock = testBlock as CompositeTestBlock;
            if (compositeTestBlock != null)
            {
                foreach (var subTestBlock in compositeTestBlock.TestBlocks)
                {
                    switch (subTestBlock.Type)
                    {
                        case ETestBlockType.ILRL:
                            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, subTestBlock);
                            break;
                        case ETestBlockType.Polarity:
                            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(secondDevice, subTestBlock);
                            break;
                    }
                }
            }
            else
            {
                // A plain block is checked only against the return-loss device, even though the
                // polarity device is still passed to the run.
                runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, testBlock);
            }

            // The user-entered length checks apply only to measurement runs, not to reference or
            // real-time runs.
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthisMissing(testPlan, customFields);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthIsInvalid(testPlan, customFields);

            return rlmAndPTMRunnerCore.RunTestBlockAsync(device, secondDevice, dutSerialNumber, testPlan, testBlock, EMeasurementMode.Measurement, customFields, testBlockStatusProgress, resultsProgress, secondDeviceResultsProgress, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
        }

        /// <summary>
        /// Restricts the action to the SupportedActions list inherited from the base runner.
        /// </summary>
        public override void ExecuteAction(Cybevel.TestPlanAutomation.TestPlans.TestBlockActions.ITestBlockAction action)
        {
            rlmAndPTMRunnerCore.ExecuteAction(SupportedActions, action);
        }
    }
}
