/*
 * Runs a polarity test block on a PTM as a state machine. The constructor wires one resettable
 * cancellation source, an action buffer, a legacy-capable runner core and the server into a
 * components provider. It then builds one actions runner per ETestState and hands several of them
 * the same polarity core, results processor and server results builder. RunTestBlockAsync resets
 * and validates through the runner core, chooses a polarity structure and reports an initial
 * status, then runs state after state until a runner returns None. ExecuteAction hands actions to
 * a delegate built over the same provider and the test-summary runner.
 */
using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.Runners.Components;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Results.Server;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    public class PTMTestBlockRunner : PolarityTestBlockRunner
    {
        #region Private Fields

        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

        private readonly Dictionary<ETestState, IStateActionsRunner> testStateToActionsRunnerMap;

        private readonly RunnerExecuteActionDelegate runnerExecuteActionDelegate;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// legacyDatabase may be left null and is passed as is to the runner core. server is cast
        /// to IInternalXNS, so an IXNS that does not implement it throws InvalidCastException here.
        /// </summary>
        public PTMTestBlockRunner(IXNS server, ICatalogProvider catalogProvider, MS12001Database legacyDatabase = null)
        {
            // The same cancellation source provider goes to both the action buffer and the runner
            // core.
            IResettableCancellationTokenSourceProvider cancellationTokenProvider = new ResettableCancellationTokenSourceProvider(new Cybevel.Core.Threading.ResettableCancellationTokenSource());
            IActionBufferProvider actionBufferProvider = new ActionBufferProvider(new ActionBuffer(cancellationTokenProvider));
            runnerComponentsProvider = new RunnerComponentsWithLegacySupportProvider(new RunnerCoreWithLegacySupport(legacyDatabase, cancellationTokenProvider, actionBufferProvider, catalogProvider), (IInternalXNS)server, actionBufferProvider);

            PolarityCore polarityCore = new PolarityCore(runnerComponentsProvider);
            RLMCore rlmCore = new RLMCore();
            IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult> polarityServerResultsBuilder = new ServerPolarityResultsBuilder();

            // Runners
            var realTimeActionsRunner = new RealTimeActionsRunner(runnerComponentsProvider, rlmCore);
            var hardwareInitializationRunner = new HardwareInitializationRunner(runnerComponentsProvider);
            var resultsProcessor = new PolarityResultsProcessor();

            var serverResultsToRunnerResultsConverter = new ServerResultsToRunnerResultsConverter(new TestPlans.Results.PassFailSpecificationEvaluator());
            var dutResultsAnalyzer = new DUTResultsAnalyzer(serverResultsToRunnerResultsConverter);
            var testReloadProcessor = new TestReloadProcessor();

            // RunTestBlockAsync indexes this map with whatever state the previous runner returned.
            // Every state a runner can return, apart from None, therefore needs an entry, or the
            // lookup throws KeyNotFoundException.
            testStateToActionsRunnerMap = new Dictionary<ETestState, IStateActionsRunner>()
            {
                { ETestState.InitializeHardware, new InitializeHardwareStateActionsRunner(runnerComponentsProvider, polarityCore, hardwareInitializationRunner) },
                { ETestState.HandleExistingResults, new HandleExistingResultsStateActionsRunner(runnerComponentsProvider, realTimeActionsRunner, dutResultsAnalyzer, testReloadProcessor, serverResultsToRunnerResultsConverter) },
                { ETestState.TestPolarity, new TestPolarityStateActionsRunner(runnerComponentsProvider, polarityCore, realTimeActionsRunner, polarityServerResultsBuilder, resultsProcessor) },
                { ETestState.PolarityCableFinished, new PolarityCableFinishedStateActionsRunner(runnerComponentsProvider, resultsProcessor) },
                { ETestState.ReportPolarity, new ReportPolarityStateActionsRunner(runnerComponentsProvider, polarityServerResultsBuilder) },
                { ETestState.TestSummary, new TestSummaryStateActionsRunner(runnerComponentsProvider, null, resultsProcessor) },
                { ETestState.HandleAbort, new HandleAbortStateActionRunner(runnerComponentsProvider) },
                { ETestState.Cleanup, new CleanupStateActionsRunner(runnerComponentsProvider, polarityCore)},
            };

            // The cast holds because the TestSummary entry was built as a
            // TestSummaryStateActionsRunner just above.
            runnerExecuteActionDelegate = new RunnerExecuteActionDelegate(runnerComponentsProvider, (TestSummaryStateActionsRunner)testStateToActionsRunnerMap[ETestState.TestSummary], null);
        }

        #endregion Public Constructors

        #region Private Properties

        /// <summary>
        /// Gives the base class the same legacy-capable provider built in the constructor.
        /// </summary>
        private protected override IRunnerComponentsProvider RunnerComponentsProvider => runnerComponentsProvider;

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// The action is passed together with the base class's SupportedActions.
        /// </summary>
        public override void ExecuteAction(ITestBlockAction action)
        {
            runnerExecuteActionDelegate.ExecuteAction(SupportedActions, action);
        }

        public override async Task RunTestBlockAsync(IPTM ptm, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IPolarityResult> resultsProgress)
        {
            ETestState testState = ETestState.InitializeHardware;

            // Only the first procedure of the specification is used.
            TestProcedure testProcedure = testBlock.Specification.Procedures[0];

            // The core is reset at the start of every run, before the two checks that can throw.
            runnerComponentsProvider.CurrentRunnerCore.Reset();
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfTestBlockNotInTestPlan(testPlan, testBlock);
            runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfDeviceCannotRunTestBlock(ptm, testBlock);

            var testStructure = testProcedure.TestStructure;
            var fiberToOpticalPathMap = testProcedure.FiberToOpticalPathMap;

            List<PolarityCable> polarityStructure;
            // The multi-cable structure is chosen only when the device is also an IRDP and the
            // wizard asks for more than one cable per assembly. CablesPerAssembly 2 selects it on
            // an RDP, while a plain PTM or a value of 1 gets the default structure.
            if (ptm is IRDP && testPlan.WizardData.CablesPerAssembly > 1)
            {
                polarityStructure = testProcedure.MultiCablePolarityStructure;
            }
            else
            {
                polarityStructure = testProcedure.DefaultPolarityStructure;
            }

            var testStateInformation = new TestStateInformation(dutSerialNumber,
                testPlan,
                testBlock,
                TestPlans.Results.EMeasurementMode.Measurement,
                testStructure,
                fiberToOpticalPathMap,
                polarityStructure,
                customFields.ToList(),
                false);

            // The first status carries the chosen polarity structure with empty cable and action
            // lists.
            var statusToReport = new TestingDUTStatus(new List<CableTestInformation>(), polarityStructure, testStateInformation.MeasurementMode, new List<ETestBlockAction>());
            runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, statusToReport);

            // Each pass runs the current state's actions and takes the state they return. The loop
            // ends only when a runner returns None.
            while (testState != ETestState.None)
            {
                testState = (await testStateToActionsRunnerMap[testState].RunStateActionsAndGetNextStateAsync(null, ptm, testStateInformation, testBlockStatusProgress, null, resultsProgress, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken));
            }
        }

        #endregion Public Methods
    }
}
