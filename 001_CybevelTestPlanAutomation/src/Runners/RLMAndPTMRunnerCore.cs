/*
 * Drives RLM and PTM test blocks as a state machine. The constructor creates helpers once, such as
 * the polarity core, RLM core, evaluators, processors and results builders, and hands them to
 * several state runners, so those states share them across a run. RunTestBlockAsync chooses
 * structures by measurement mode, builds one TestStateInformation and reports an initial status.
 * It then loops from InitializeHardware, with each state runner returning the next state until
 * None. RunCableRealTimeAsync bypasses the map: it validates one cable and fiber, initializes the
 * RLM and runs real-time until an action arrives. ExecuteAction forwards to a delegate that holds
 * the TestSummary runner and the real-time runner.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Runners.Components;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Results.Expressions;
using Cybevel.TestPlanAutomation.TestPlans.Results.Server;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
	internal class RLMAndPTMRunnerCore
	{
		private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
		private readonly RealTimeActionsRunner realTimeActionsRunner;
		private readonly HardwareInitializationRunner hardwareInitializationRunner;
		/// <summary>
		/// Holds fourteen entries; a state runner that returns a state not in this map, other than
		/// None, makes the lookup in RunTestBlockAsync throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<ETestState, IStateActionsRunner> testStateToActionsRunnerMap;
		
		private readonly RunnerExecuteActionDelegate runnerExecuteActionDelegate;

		public RLMAndPTMRunnerCore(
			IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider)
		{
			this.runnerComponentsProvider = runnerComponentsProvider;

			PolarityCore polarityCore = new PolarityCore(runnerComponentsProvider);
			RLMCore rlmCore = new RLMCore();

			PassFailSpecificationEvaluator passFailSpecificationEvaluator = new PassFailSpecificationEvaluator();
			ServerResultsToRunnerResultsConverter rlmResultsConverter = new ServerResultsToRunnerResultsConverter(passFailSpecificationEvaluator);

			DUTResultsAnalyzer dutResultsAnalyzer = new DUTResultsAnalyzer(rlmResultsConverter);
			TestReloadProcessor testReloadProcessor = new TestReloadProcessor();

			// The two RLM builders differ only by the constructor flag, and both go to the
			// ReportILRL state.
			IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> serverResultsBuilder = new RLMServerResultsBuilder(false);
			IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults> legacyResultsBuilder = new RLMServerResultsBuilder(true);
			IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> polarityServerResultsBuilder = new ServerPolarityResultsBuilder();

			realTimeActionsRunner = new RealTimeActionsRunner(runnerComponentsProvider, rlmCore);
			
			hardwareInitializationRunner = new HardwareInitializationRunner(runnerComponentsProvider);
			CableTestProcessor cableTestProcessor = new CableTestProcessor();
			PolarityResultsProcessor polarityResultsProcessor = new PolarityResultsProcessor();
			
			testStateToActionsRunnerMap = new Dictionary<ETestState, IStateActionsRunner>()
			{
				{ETestState.InitializeHardware, new InitializeHardwareStateActionsRunner(runnerComponentsProvider,polarityCore, hardwareInitializationRunner)},
				{ETestState.ConfigureReference, new ConfigureReferenceStateActionRunner(runnerComponentsProvider, realTimeActionsRunner)},
				{ETestState.HandleExistingResults, new HandleExistingResultsStateActionsRunner(runnerComponentsProvider, realTimeActionsRunner, dutResultsAnalyzer, testReloadProcessor, rlmResultsConverter)},
				{ETestState.PreTestRealTime, new PreTestRealTimeStateActionsRunner(runnerComponentsProvider, realTimeActionsRunner) },
				{ETestState.TestPolarity, new TestPolarityStateActionsRunner(runnerComponentsProvider, polarityCore, realTimeActionsRunner, polarityServerResultsBuilder, polarityResultsProcessor) },
				{ETestState.PolarityCableFinished, new PolarityCableFinishedStateActionsRunner(runnerComponentsProvider, polarityResultsProcessor)},
				{ETestState.ReportPolarity, new ReportPolarityStateActionsRunner(runnerComponentsProvider, polarityServerResultsBuilder)},
				{ETestState.TestCable, new TestCableStateActionsRunner(runnerComponentsProvider, rlmCore, realTimeActionsRunner, passFailSpecificationEvaluator,new PassFailExpressionEvaluator(), cableTestProcessor, polarityResultsProcessor)},
				{ETestState.CableFinished, new CableFinishedStateActionsRunner(runnerComponentsProvider, realTimeActionsRunner, cableTestProcessor, polarityResultsProcessor)},
				{ETestState.ReportILRL, new ReportILRLStateActionsRunner(runnerComponentsProvider, serverResultsBuilder, legacyResultsBuilder) },
				{ETestState.TestSummary, new TestSummaryStateActionsRunner(runnerComponentsProvider, cableTestProcessor, polarityResultsProcessor)},
				{ETestState.SavePersistentILReference, new SavePersistentILReferenceStateActionsRunner(runnerComponentsProvider) },
				{ETestState.HandleAbort, new HandleAbortStateActionRunner(runnerComponentsProvider)},
				{ETestState.Cleanup, new CleanupStateActionsRunner(runnerComponentsProvider, polarityCore)}
			};

			// The cast always succeeds because the TestSummary entry above is created as a
			// TestSummaryStateActionsRunner, so the delegate shares that instance with the state
			// machine.
			runnerExecuteActionDelegate = new RunnerExecuteActionDelegate(runnerComponentsProvider, (TestSummaryStateActionsRunner)testStateToActionsRunnerMap[ETestState.TestSummary], realTimeActionsRunner);
		}
		
		public async Task RunCableRealTimeAsync(IRLM rlm,
			TestPlan testPlan, TestBlock testBlock,
			int cableIndex,
			IProgress<ITestBlockStatus> testBlockStatusProgress,
			IProgress<IReadingResult> resultsProgress, string fiber = "")
		{
			// Only the first procedure is used. With 4 cables the valid range is 0 to 3, so index
			// 4 throws and the message shows "0-3" and "4".
			if (cableIndex < 0 || cableIndex >= testBlock.Specification.Procedures[0].TestStructure.Count)
				throw new ArgumentOutOfRangeException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog
					.GetString("Cannot run real-time cable measurements. Cable index is out of range. Valid range: 0-{0}. Cable index: {1}.", 
					(testBlock.Specification.Procedures[0].TestStructure.Count - 1).ToString(), cableIndex));
			var cable = testBlock.Specification.Procedures[0].TestStructure[cableIndex];
			// This LINQ query is deferred and is enumerated again by Contains, Count and the
			// RealTimeStatus constructor.
			var fibers = cable.Fibers.Select(cableFiber => cableFiber.Name);
			if (string.IsNullOrEmpty(fiber))
			{
				// An empty fiber argument selects the cable's first fiber; First throws
				// InvalidOperationException if the cable has no fibers.
				fiber = cable.Fibers.First().Name;
			}
			else if (!fibers.Contains(fiber))
			{
				throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog
					.GetString("Cannot run real-time cable measurements. The specified fiber is not part of the specified cable. Fiber: {0}. Cable Index: {1}.",
					fiber, cableIndex));
			}
			var supportedActions = new List<ETestBlockAction>() { ETestBlockAction.End, ETestBlockAction.Abort };
			// ChangeFiber is offered only when there is something to switch to: a cable with 2
			// fibers gets End, Abort and ChangeFiber, while a cable with 1 fiber gets only End and
			// Abort.
			if (fibers.Count() > 1)
			{
				supportedActions.Add(ETestBlockAction.ChangeFiber);
			}
			// Belonging to the cable is not enough; the fiber must also be a key in the optical
			// path map, which is indexed just below.
			if (!testBlock.Specification.Procedures[0].FiberToOpticalPathMap.ContainsKey(fiber))
			{
				throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog
					.GetString("Cannot run real-time cable measurements. The specified test block ({0}) does not contain the specified fiber ({1}).",
					testBlock.Name, fiber));
			}
			// This check comes after the cable and fiber checks, and every validation throws
			// before any status is reported or hardware touched.
			if (testBlock.RealTimeDisplayMode == ERealTimeDisplayMode.Disabled)
			{
				throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog
					.GetString("Cannot run real-time cable measurements. Real-time measurements are disabled for the specified test block ({0}).",
					testBlock.Name));
			}
			RealTimeStatus status = new RealTimeStatus(EStatus.RealTime, supportedActions,
				fibers, fiber, testBlock.Specification.Procedures[0].FiberToOpticalPathMap[fiber], true);
			runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, status);
			await hardwareInitializationRunner.InitializeRLMAsync(rlm, testBlock, testBlockStatusProgress, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

			// If cancellation is requested during hardware initialization, the real-time loop is
			// skipped and the method goes straight to the Aborted report.
			if (!runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
				await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testBlock.Specification.Procedures[0], testBlock.Specification.Procedures[0].FiberToOpticalPathMap,
					status, false, testBlockStatusProgress, resultsProgress,
					runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

			// The final status carries no actions: Aborted when cancellation was requested,
			// otherwise None.
			if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested) {
				runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, new TestBlockStatus(EStatus.Aborted, new List<ETestBlockAction>()));
			}
			else {
				runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, new TestBlockStatus(EStatus.None, new List<ETestBlockAction>()));
			}
		}

		public async Task RunTestBlockAsync(IRLM rlm, IPTM ptm, string dutSerialNumber,
			TestPlan testPlan, TestBlock testBlock,
			EMeasurementMode measurementMode,
			IEnumerable<CustomFieldValue> customFields,
			IProgress<ITestBlockStatus> testBlockStatusProgress,
			IProgress<IReadingResult> rlmResultsProgress,
			IProgress<IPolarityResult> ptmResultsProgress,
			CancellationToken cancellationToken)
		{
			// Every run starts at hardware initialization, which the loop below uses as its first
			// map key.
			ETestState testState = ETestState.InitializeHardware;
			TestProcedure procedureToTest = testBlock.Specification.Procedures[0];
			List<Cable> testStructure;
			List<PolarityCable> polarityStructure;
			// The combined polarity-and-ILRL path needs all three: measurement mode, the block
			// flag and a composite block, so reference runs never take it.
			bool testBlockHasPolarityAndILRL = measurementMode == EMeasurementMode.Measurement && testBlock.TestPlanPolarityWithILRL && testBlock is CompositeTestBlock;

			Dictionary<string, FiberOpticalPath> fiberToOpticalPathMap;
			// Measurement uses the test structure and its optical path map, and Reference uses the
			// reference structure and reference map. Any other mode throws before any status is
			// reported.
			switch (measurementMode)
			{
				case EMeasurementMode.Measurement:
					testStructure = procedureToTest.TestStructure;
					fiberToOpticalPathMap = procedureToTest.FiberToOpticalPathMap;
					break;
				case EMeasurementMode.Reference:
					testStructure = procedureToTest.ReferenceStructure;
					fiberToOpticalPathMap = procedureToTest.FiberToOpticalPathReferenceMap;
					break;
				default:
					throw new ArgumentException("Invalid measurement mode");
			}
			// The multi-cable polarity structure is used only for an IRDP with more than one cable
			// per assembly, for example 2. A null PTM, as in reference runs, fails the type test
			// and gets the default structure.
			if (ptm is IRDP && testPlan.WizardData.CablesPerAssembly > 1)
			{
				polarityStructure = procedureToTest.MultiCablePolarityStructure;
			}
			else
			{
				polarityStructure = procedureToTest.DefaultPolarityStructure;
			}

			// ToList copies the custom fields once, and it throws ArgumentNullException if
			// customFields is null.
			TestStateInformation testStateInformation = new TestStateInformation(dutSerialNumber, testPlan, testBlock, measurementMode, 
				testStructure, fiberToOpticalPathMap, polarityStructure, customFields.ToList(), testBlockHasPolarityAndILRL);
			IEnumerable<CableTestInformation> cableTestInformation;
			// Without ILRL the status lists no cables; otherwise each cable is listed with all of
			// its fibers.
			if (!testStateInformation.TestBlockHasILRL)
			{
				cableTestInformation = new List<CableTestInformation>();
			}
			else cableTestInformation = testStateInformation.TestStructure.Select((cable) => new CableTestInformation(cable, cable.Fibers));
			IEnumerable<PolarityCable> structurePolarityTest = testStateInformation.TestBlockHasPolarity ? testStateInformation.PolarityStructure.ToList() :
				new List<PolarityCable>();

			// The initial status offers no actions; later states report their own status.
			TestingDUTStatus testingDUTStatus = new TestingDUTStatus(cableTestInformation, structurePolarityTest, testStateInformation.MeasurementMode, new List<ETestBlockAction>());
			runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, testingDUTStatus);
			
			// Each state runner returns the next state, and the loop ends only when one returns
			// None, with the same TestStateInformation passed through every state.
			while (testState != ETestState.None)
			{
				testState = await testStateToActionsRunnerMap[testState]
					.RunStateActionsAndGetNextStateAsync(rlm, ptm,
					testStateInformation,
					testBlockStatusProgress, rlmResultsProgress, ptmResultsProgress,
					cancellationToken);
			}
		}

		/// <summary>
		/// The supported actions come from the caller, so each runner that owns this core decides
		/// which actions it accepts.
		/// </summary>
		public void ExecuteAction(IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction action)
		{
			runnerExecuteActionDelegate.ExecuteAction(supportedActions, action);
		}
	}
}
