/*
 * Runs reference, measurement and real-time cable test blocks on a return-loss device alone. It
 * reuses the RLM-and-polarity runner core and passes no polarity device or polarity progress. The
 * constructor builds the same component graph as the paired runner: one resettable cancellation
 * source shared by an action buffer and a legacy-capable runner core, exposed through a components
 * provider. Every run resets that core and validates its inputs before delegating, and measurement
 * runs also check the user-entered length.
 */
using Cybevel.Core.Localization;
using Cybevel.Core.Threading;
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
    public class RLMTestBlockRunner : MeasurementTestBlockRunner<IRLM>
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        private readonly RLMAndPTMRunnerCore rlmAndPTMRunnerCore;

        private protected override IRunnerComponentsProvider RunnerComponentsProvider => runnerComponentsProvider;

        /// <summary>
        /// The server cast to IInternalXNS throws if the given server does not implement it; a null
        /// legacyDatabase is forwarded as is.
        /// </summary>
        public RLMTestBlockRunner(IXNS server, ICatalogProvider catalogProvider, MS12001Database legacyDatabase = null)
        {
            var resettableCancellationTokenSourceProvider = new ResettableCancellationTokenSourceProvider(new ResettableCancellationTokenSource());
            var actionBufferProvider = new ActionBufferProvider(new ActionBuffer(resettableCancellationTokenSourceProvider));

            var runnerCore = new RunnerCoreWithLegacySupport(legacyDatabase, resettableCancellationTokenSourceProvider, actionBufferProvider, catalogProvider);
            runnerComponentsProvider = new RunnerComponentsWithLegacySupportProvider(runnerCore, (IInternalXNS)server, actionBufferProvider);

            rlmAndPTMRunnerCore = new RLMAndPTMRunnerCore(runnerComponentsProvider);
        }

        public override async Task ReferenceTestBlockAsync(IRLM rlm, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Resetting before validation clears state from the previous run and gives a fresh
            // internal cancellation token for this one.
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(rlm, testBlock);

            // Reference mode uses an empty serial number and a null second device, so the shared
            // core takes its return-loss-only path.
            await rlmAndPTMRunnerCore.RunTestBlockAsync(rlm, null, string.Empty, testPlan, testBlock, EMeasurementMode.Reference, customFields, testBlockStatusProgress, resultsProgress, null, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
        }

        public override async Task RunTestBlockAsync(IRLM rlm, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            // Unlike the paired runner, composite blocks are not split here; the whole block must
            // be runnable by the return-loss device.
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(rlm, testBlock);
            // The missing-length check runs before the invalid-length check, so an absent value
            // reports as missing rather than invalid.
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthisMissing(testPlan, customFields);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthIsInvalid(testPlan, customFields);

            await rlmAndPTMRunnerCore.RunTestBlockAsync(rlm, null, dutSerialNumber, testPlan, testBlock, EMeasurementMode.Measurement, customFields, testBlockStatusProgress, resultsProgress, null, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
        }

        public override async Task RunCableRealTimeAsync(IRLM rlm, TestPlan testPlan, TestBlock testBlock, int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "")
        {
            // Real-time runs skip the length checks. Cancellation is left to the shared core,
            // since no token is passed from here.
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(rlm, testBlock);

            await rlmAndPTMRunnerCore.RunCableRealTimeAsync(rlm, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
        }

        public override void ExecuteAction(Cybevel.TestPlanAutomation.TestPlans.TestBlockActions.ITestBlockAction action)
        {
            // Rejection of actions outside SupportedActions is left to the shared core.
            rlmAndPTMRunnerCore.ExecuteAction(SupportedActions, action);
        }
    }
}
