/*
 * Runs RDSP test blocks by building a shared set of runner components and handing the work to an
 * RLMAndPTMRunnerCore. One resettable cancellation token source is created in the constructor and
 * shared by the action buffer and the runner core, so actions and runs see the same cancellation.
 * Each run method first calls Reset on the current runner core, then runs its checks, and only
 * then delegates to the core. Actions sent through ExecuteAction are forwarded together with the
 * fixed SupportedActions list.
 */
using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
	public class RDSPTestBlockRunner : ITestBlockRunnerWithRealTimeSupport<IRDSP, IReadingResult>,
		ITestBlockRunnerWithMultipleResults<IRDSP, IReadingResult, IPolarityResult>, ITestBlockRunnerWithReferenceSupport<IRDSP, IReadingResult>, ITestBlockRunnerWithConfigurableComponents
	{
		private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

		private readonly RLMAndPTMRunnerCore rlmAndPTMRunnerCore;

		public RDSPTestBlockRunner(IXNS server, ICatalogProvider catalogProvider, MS12001Database legacyDatabase = null)
		{
			var resettableCancellationTokenSourceProvider = new ResettableCancellationTokenSourceProvider(new Cybevel.Core.Threading.ResettableCancellationTokenSource());
			var actionBufferProvider = new ActionBufferProvider(new ActionBuffer(resettableCancellationTokenSourceProvider));
			// The cast throws InvalidCastException at construction if the given server does not
			// also implement IInternalXNS.
			runnerComponentsProvider = new RunnerComponentsWithLegacySupportProvider(new RunnerCoreWithLegacySupport(legacyDatabase,
				resettableCancellationTokenSourceProvider,
				actionBufferProvider, catalogProvider),
				(IInternalXNS)server, actionBufferProvider);
			rlmAndPTMRunnerCore = new RLMAndPTMRunnerCore(runnerComponentsProvider);
			// This list of thirteen actions is handed to the core on every ExecuteAction call, so
			// actions not listed here are never passed on as supported by this runner.
			SupportedActions = new List<ETestBlockAction>() {ETestBlockAction.Abort, ETestBlockAction.Continue, ETestBlockAction.RetryAll, ETestBlockAction.RetryFailed, ETestBlockAction.RetryCable, ETestBlockAction.Retry, ETestBlockAction.ChangeFiber,
				ETestBlockAction.Start, ETestBlockAction.End, ETestBlockAction.SavePartialResults, ETestBlockAction.LoadExistingResults, ETestBlockAction.SkipLoadingExistingResults,ETestBlockAction.ReferenceILOnly };
		}

		
		public IReadOnlyList<ETestBlockAction> SupportedActions { get; private set; }
		/// <summary>
		/// Implemented explicitly, so the provider is reachable only through the
		/// ITestBlockRunnerWithConfigurableComponents interface.
		/// </summary>
		IRunnerComponentsProvider ITestBlockRunnerWithConfigurableComponents.RunnerComponentsProvider => runnerComponentsProvider;

		public void ExecuteAction(ITestBlockAction action)
		{
			rlmAndPTMRunnerCore.ExecuteAction(SupportedActions, action);
		}

		public Task ReferenceTestBlockAsync(IRDSP device, TestPlan testPlan,
							TestBlock testBlock, IEnumerable<CustomFieldValue> customFields,
							IProgress<ITestBlockStatus> testBlockStatusProgress,
							IProgress<IReadingResult> resultsProgress)
		{
			runnerComponentsProvider.CurrentRunnerCore.Reset();
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device,testBlock);
			// Reference runs pass null as the PTM and an empty serial number, so the core builds
			// no polarity-plus-ILRL combination and chooses the default polarity structure.
			return rlmAndPTMRunnerCore.RunTestBlockAsync(device, null, string.Empty, testPlan, testBlock, EMeasurementMode.Reference, customFields, testBlockStatusProgress, resultsProgress, null, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
		}

		public Task RunCableRealTimeAsync(IRDSP device, TestPlan testPlan, TestBlock testBlock,
			int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress,
			IProgress<IReadingResult> resultsProgress, string fiber = "")
		{
			runnerComponentsProvider.CurrentRunnerCore.Reset();
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, testBlock);
			// No token is passed here; the core reads the runner core's internal cancellation
			// token itself.
			return rlmAndPTMRunnerCore.RunCableRealTimeAsync(device, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
		}

		public Task RunTestBlockAsync(IRDSP device, string dutSerialNumber, TestPlan testPlan,
			TestBlock testBlock, IEnumerable<CustomFieldValue> customFields,
			IProgress<ITestBlockStatus> testBlockStatusProgress,
			IProgress<IReadingResult> results1Progress, IProgress<IPolarityResult> results2Progress)
		{
			runnerComponentsProvider.CurrentRunnerCore.Reset();
			
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
			// For a composite block, only the child blocks are checked against the device, not the
			// composite itself.
			if (testBlock is CompositeTestBlock composite)
			{
				foreach (var t in composite.TestBlocks)
				{
					switch (t.Type)
					{
						case ETestBlockType.ILRL:
							runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, t);
							break;
						case ETestBlockType.Polarity:
							runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, t);
							break;
						// Children of this type, and of any type not listed, get no device check.
						case ETestBlockType.PolarityAndILRL:
							break;
					}
				}
			}
			else {
				runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(device, testBlock);
			}
				
			// The length checks run only after every device check has passed, and they use the
			// same custom fields that are later passed to the core.
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthisMissing(testPlan, customFields);
			runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUserInputLengthIsInvalid(testPlan, customFields);
			
			// The same RDSP device is passed as both the RLM and the PTM, and results are split
			// into reading and polarity progress streams.
			return rlmAndPTMRunnerCore.RunTestBlockAsync(device, device, dutSerialNumber, testPlan, testBlock, EMeasurementMode.Measurement, customFields, testBlockStatusProgress, results1Progress, results2Progress, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
		}
	}
}
