/*
 * Runs the cable-testing step of a test-plan state machine for the cable at the current index. It
 * picks which fibers to test and may prompt the operator. For each fiber it sets the switch path,
 * then takes insertion-loss and return-loss readings in reference or measurement mode and scores
 * them. Control flows from RunStateActionsAndGetNextStateAsync through TestCable to one of two
 * cable loops, then to TestFiber, and then to the per-fiber reference or measurement methods. All
 * of these share the TestStateInformation object, and after most awaited steps they check the
 * runner core's InternalCancellationToken. Polarity mapping data is collected fiber by fiber
 * during measurement and then processed once for the whole cable before the next state is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.InsertionLoss;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.ReturnLoss.Extensions;
using Cybevel.Hardware.Devices.Source;
using Cybevel.TestPlanAutomation.Devices.Extensions;
using Cybevel.TestPlanAutomation.Helpers;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Extensions;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Results.Expressions;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// State runner registered for ETestState.TestCable. It ends the step with CableFinished, or
    /// with HandleAbort once the runner core's internal cancellation has been requested.
    /// </summary>
    internal class TestCableStateActionsRunner : IStateActionsRunner
    {
        /// <summary>
        /// Read anew on each use through CurrentRunnerCore, which supplies the internal
        /// cancellation token, the string catalog, error prompts and status reporting.
        /// </summary>
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        /// <summary>
        /// Used here only to change the switch channels that route a fiber to the meter.
        /// </summary>
        private readonly RLMCore rlmCore;
        /// <summary>
        /// Shows paused prompts, optionally with live readings, waits for the operator's action,
        /// and cleans up afterwards.
        /// </summary>
        private readonly RealTimeActionsRunner realTimeActionsRunner;
        /// <summary>
        /// Scores a single IL or RL value against the fiber's limits in MeasureIL and MeasureRL.
        /// </summary>
        private readonly PassFailSpecificationEvaluator passFailSpecificationEvaluator;
        /// <summary>
        /// Evaluates each fiber's advanced pass/fail expressions over all of that fiber's readings.
        /// </summary>
        private readonly IPassFailExpressionEvaluator passFailExpressionEvaluator;
        /// <summary>
        /// Decides whether the cable carries polarity testing and which of its fibers still need to
        /// run.
        /// </summary>
        private readonly CableTestProcessor cableTestProcessor;
        /// <summary>
        /// Merges one cable's polarity outcome into the shared polarity result and reports it.
        /// </summary>
        private readonly PolarityResultsProcessor polarityResultsProcessor;


        /// <summary>
        /// Stores the collaborators as given; none are checked for null.
        /// </summary>
        public TestCableStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, RLMCore rlmCore, RealTimeActionsRunner realTimeActionsRunner, PassFailSpecificationEvaluator passFailSpecificationEvaluator, IPassFailExpressionEvaluator passFailExpressionEvaluator, CableTestProcessor cableTestProcessor, PolarityResultsProcessor polarityResultsProcessor)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.rlmCore = rlmCore;
            this.realTimeActionsRunner = realTimeActionsRunner;
            this.passFailSpecificationEvaluator = passFailSpecificationEvaluator;
            this.passFailExpressionEvaluator = passFailExpressionEvaluator;
            this.cableTestProcessor = cableTestProcessor;
            this.polarityResultsProcessor = polarityResultsProcessor;
        }

        public ETestState TestState => ETestState.TestCable;

        /// <summary>
        /// Tests one cable and folds its readings into testStateInformation.FullILRLResults. If
        /// polarity data was captured, it turns that data into a polarity result. It returns
        /// HandleAbort if internal cancellation was requested, otherwise CableFinished.
        /// </summary>
        public async Task<ETestState> RunStateActionsAndGetNextStateAsync(IRLM rlm, IPTM ptm, TestStateInformation testStateInformation, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> rlmResultsProgress, IProgress<IPolarityResult> ptmResultsProgress, CancellationToken cancellationToken)
        {
            // Null when no custom field is named "Length". This value is passed along as
            // lengthField, which the user-input RL reference and the user-input-length IL
            // compensation both read.
            var customLengthField = testStateInformation.CustomFields.FirstOrDefault(customField => customField.Name == "Length");

            // Only the first procedure of the test block's specification is used; an empty list
            // throws here.
            var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];
            // Turns zero entries into null, so a mapping of [3, 0, 1] becomes [3, null, 1]. When
            // PolarityMapping is null, expectedMapping is null too.
            var expectedMapping = testProcedure.PolarityMapping?.Select(expectedInput => expectedInput == 0 ? null : (int?)expectedInput).ToList();

            var cable = testStateInformation.TestStructure[testStateInformation.CableIndex];

            PolarityCable polarityCable = null;
            List<int> expectedDetectors = null;
            bool capturePolarityDataForCable = false;
            // Polarity data is captured only when the processor selects this cable, using the
            // polarity structure and the integrated-polarity flag.
            if (cableTestProcessor.DetermineIfTestingPolarityCable(testStateInformation.CableIndex, testStateInformation.PolarityStructure, testStateInformation.IntegratedPolarityTest))
            {
                polarityCable = testStateInformation.PolarityStructure?[testStateInformation.CableIndex];
                capturePolarityDataForCable = true;
                // Takes this cable's slice of the raw mapping, zeros included. For example, Offset
                // 4 and NumberOfFibers 4 on a 12-entry mapping give entries 4 through 7.
                expectedDetectors = testProcedure.PolarityMapping.Skip(polarityCable.Offset)
                    .Take(polarityCable.NumberOfFibers)
                    .ToList();
            }

            // FullILRLResults goes in as the previous results, so the processor can choose only
            // fibers that still need testing, for example when retesting failures only.
            InternalRunnerServerRLMResults testCableResults = await TestCable(rlm, testStateInformation, testStateInformation.TestBlock, testStateInformation.TestPlan.WizardData, testProcedure, cable, polarityCable, testStateInformation.TestPlan.CableCoreSize, testStateInformation.FiberToOpticalPathMap, capturePolarityDataForCable, testStateInformation.PromptMode, testStateInformation.TestPlan.WizardData.ILCompensationSettings, customLengthField, testStateInformation.MeasurementMode, testStateInformation.RetestFailedOnly, testStateInformation.ReferenceILOnly, testStateInformation.FullILRLResults, testStateInformation.PolarityResult, testBlockStatusProgress, rlmResultsProgress, cancellationToken);

            // Merges by the key (Fiber, MeasurementType, Wavelength). A retested reading replaces
            // the earlier one at the same list position, and a new key is appended at the end.
            foreach (TestReadingResult result in testCableResults.Results)
            {
                var oldResult = testStateInformation.FullILRLResults.Results.FirstOrDefault((previousResult) =>
                    previousResult.Fiber == result.Fiber && previousResult.MeasurementType == result.MeasurementType && previousResult.Wavelength == result.Wavelength
                );

                if (oldResult != null)
                {
                    testStateInformation.FullILRLResults.Results[testStateInformation.FullILRLResults.Results.IndexOf(oldResult)] = result;
                }
                else
                {
                    testStateInformation.FullILRLResults.Results.Add(result);
                }
            }

            // Advanced results are keyed by expression text, so a newer outcome for the same
            // expression overwrites the older one.
            foreach (var expressionResult in testCableResults.AdvancedSpecificationResults)
            {
                testStateInformation.FullILRLResults.AdvancedSpecificationResults[expressionResult.Key] = expressionResult.Value;
            }

            // With no polarity capture, cancellation aborts at once. With capture, the polarity
            // data collected so far is still processed below, and the abort happens after that.
            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested && !capturePolarityDataForCable)
            {
                return ETestState.HandleAbort;
            }

            if (capturePolarityDataForCable)
            {
                try
                {
                    // Combines the mapping data collected per fiber in MeasureFiber with the
                    // expected mapping. Any exception here, including a failed cast to IRDP, is
                    // caught below.
                    var outputMapping = ((IRDP)rlm).ProcessMappingData(polarityCable.Index, expectedMapping);
                    var polarityResult = new PolarityResult(expectedDetectors, outputMapping, polarityCable.Offset);

                    polarityResultsProcessor.UpdatePolarityCableResultsAndReport(testStateInformation.PolarityResult, polarityCable, polarityResult, ptmResultsProgress);

                    // Marks that a polarity result exists which has not yet been reported
                    // elsewhere.
                    testStateInformation.UnreportedPolarityResults = true;
                }
                catch (Exception ex)
                {
                    // The failure is stored on the shared state rather than thrown. This cable's
                    // span, from Offset for NumberOfFibers entries, is cleared in the shared
                    // polarity result.
                    testStateInformation.PolarityAnalysisException = ex;
                    testStateInformation.PolarityResult.ClearResults(polarityCable.Offset, polarityCable.NumberOfFibers);
                }
            }

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return ETestState.HandleAbort;
            }

            return ETestState.CableFinished;
        }


        /// <summary>
        /// Picks the fibers to run, adjusts the prompt mode, and reports the cable status. It then
        /// sends reference runs in TestType order to ReferenceCableByTestType and all other runs to
        /// DefaultTestCable.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> TestCable(IRLM rlm, TestStateInformation testStateInformation, TestBlock testBlock, WizardData wizardData, TestProcedure testProcedure, Cable cable, PolarityCable polarityCable, ECableCoreSize cableCoreSize, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap, bool capturePolarityData, EPromptMode promptMode, ILCompensationSettings ilCompensationSettings, CustomFieldValue lengthField, EMeasurementMode measurementMode, bool testFailedOnly, bool ILOnly, InternalRunnerServerRLMResults previousResults, IPolarityResult previousPolarityResult, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            // Null when the meter does not implement IRDSP; it is passed to the processor either
            // way.
            IRDSP rdsp = rlm as IRDSP;

            IEnumerable<Fiber> fibersToRun = cableTestProcessor.DetermineCableFibersToTest(cable, previousResults, previousPolarityResult, measurementMode, testFailedOnly, capturePolarityData, ILOnly, rdsp);

            var hasFibersToRun = fibersToRun.Any();
            // SkipPrompt is dropped when the run does not start at the cable's first fiber. A
            // partial retest then prompts normally whenever a fiber has its own prompt.
            if (hasFibersToRun && fibersToRun.First() != cable.Fibers.First() && promptMode == EPromptMode.SkipPrompt)
            {
                promptMode = EPromptMode.Normal;
            }
            else if (!hasFibersToRun && promptMode == EPromptMode.ForcePrompt)
            {
                promptMode = EPromptMode.Normal;
            }

            // Reports the cable and the fibers chosen to run, so the status shows them before any
            // fiber starts.
            TestingCableStatus testingCableStatus = new TestingCableStatus(cable, fibersToRun, measurementMode, runnerComponentsProvider.CurrentRunnerCore.AvailableActions); ;
            testBlockStatusProgress.Report(testingCableStatus);

            // A polarity cable gets a second status carrying its own polarity information.
            if (polarityCable != null)
            {
                var testingPolarityCableStatus = new TestingPolarityCableStatus(polarityCable, runnerComponentsProvider.CurrentRunnerCore.AvailableActions);
                testBlockStatusProgress.Report(testingPolarityCableStatus);
            }

            // In TestType order, all RL references for the cable are taken first and all IL
            // references second, rather than fiber by fiber.
            if (measurementMode == EMeasurementMode.Reference && wizardData.Assembly.ReferenceOrderMode == EReferenceOrderMode.TestType)
            {
                return await ReferenceCableByTestType(rlm, testStateInformation, wizardData, testProcedure, cable, fibersToRun, promptMode, fiberToOpticalPathMap, lengthField, previousResults, testBlockStatusProgress, resultsProgress, cancellationToken);
            }

            // Live readings during prompts are only possible in Measurement mode when the block's
            // real-time display is not Disabled.
            var realTimeEnabled = measurementMode == EMeasurementMode.Measurement && testBlock.RealTimeDisplayMode != ERealTimeDisplayMode.Disabled;
            return await DefaultTestCable(rlm, testStateInformation, wizardData, testProcedure, cable, fibersToRun, polarityCable, fiberToOpticalPathMap, capturePolarityData, promptMode, realTimeEnabled, ilCompensationSettings, lengthField, measurementMode, previousResults, testBlockStatusProgress, resultsProgress, cancellationToken);
        }

        /// <summary>
        /// Tests the chosen fibers in order and collects their readings and advanced results. It
        /// stops early on cancellation, and in Reference mode or with FastFail it also stops at the
        /// first fiber with a failing reading.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> DefaultTestCable(IRLM rlm, TestStateInformation testStateInformation, WizardData wizardData, TestProcedure testProcedure, Cable cable, IEnumerable<Fiber> fibersToRun, PolarityCable polarityCable, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap, bool capturePolarityData, EPromptMode promptMode, bool realTimeEnabled, ILCompensationSettings ilCompensationSettings, CustomFieldValue lengthField, EMeasurementMode measurementMode, InternalRunnerServerRLMResults previousResults, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            InternalRunnerServerRLMResults cableResults = new InternalRunnerServerRLMResults();

            foreach (Fiber fiber in fibersToRun)
            {
                var fiberResult = await TestFiber(rlm, testStateInformation, wizardData, testProcedure, cable, fiber, polarityCable, fiberToOpticalPathMap, capturePolarityData, promptMode, realTimeEnabled, ilCompensationSettings, lengthField, measurementMode, testBlockStatusProgress, resultsProgress, cancellationToken);
                // Only the first fiber sees the incoming prompt mode. Later fibers are prompted
                // only if they carry their own prompt.
                promptMode = EPromptMode.Normal;

                // The check comes before merging, so nothing from the interrupted fiber is added
                // to the cable results.
                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    break;
                }

                cableResults.Results.AddRange(fiberResult.Results);

                foreach (var expressionResult in fiberResult.AdvancedSpecificationResults)
                {
                    cableResults.AdvancedSpecificationResults[expressionResult.Key] = expressionResult.Value;
                }

                // A fiber counts as failed if any of its readings fails its limit or its advanced
                // specifications. Its results are kept, and only the remaining fibers are skipped.
                if (measurementMode == EMeasurementMode.Reference || testProcedure.FastFail)
                {
                    if (fiberResult.Results.Any((result) => !result.Passed || !result.AdvancedSpecificationsPassed))
                    {
                        break;
                    }
                }
            }
            return cableResults;
        }


        /// <summary>
        /// Splits each fiber into an RL-only copy and an IL-only copy. It references all RL fibers
        /// first, then all IL fibers, stopping at the first failing IL fiber. On multimode cables
        /// with both types, a pause between the two groups lets the operator reconnect the MTJ to
        /// the detector. Cancellation returns whatever was gathered so far.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> ReferenceCableByTestType(IRLM rlm, TestStateInformation testStateInformation, WizardData wizardData, TestProcedure testProcedure, Cable cable, IEnumerable<Fiber> fibersToRun, EPromptMode promptMode, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap, CustomFieldValue lengthField, InternalRunnerServerRLMResults previousResults, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            InternalRunnerServerRLMResults cableResults = new InternalRunnerServerRLMResults();

            // These are deferred LINQ queries. Each Any, foreach or First runs the query again and
            // builds new Fiber objects, but only names and measurement data are read from them.
            var ilFibers = fibersToRun.Where((fiber) => MeasurementHelper.MeasurementsContainIL(fiber.Measurements)).Select((fiber) => new Fiber(fiber.Name, new List<EMeasurementType>() { EMeasurementType.IL }, fiber.Wavelengths, fiber.Evaluations, fiber.Prompt));
            var rlFibers = fibersToRun.Where((fiber) => MeasurementHelper.MeasurementsContainRL(fiber.Measurements)).Select((fiber) => new Fiber(fiber.Name, new List<EMeasurementType>() { EMeasurementType.RL }, fiber.Wavelengths, fiber.Evaluations, fiber.Prompt));
            var hasIL = ilFibers.Any();
            var hasRL = rlFibers.Any();

            foreach (Fiber fiber in rlFibers)
            {
                // RL references run without polarity capture, real-time display or IL
                // compensation. The Length field is passed on because the UserInput MTJ1 mode
                // reads it.
                var fiberResult = await TestFiber(rlm, testStateInformation, wizardData, testProcedure, cable, fiber, null, fiberToOpticalPathMap, false, promptMode, false, null, lengthField, EMeasurementMode.Reference, testBlockStatusProgress, resultsProgress, cancellationToken);
                promptMode = EPromptMode.Normal;

                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return cableResults;
                }

                cableResults.Results.AddRange(fiberResult.Results);
            }

            // The reconnect pause happens only when both groups are non-empty and the assembly's
            // core size is multimode.
            if (hasIL && hasRL && wizardData.Assembly.CableCoreSize.IsMultimode())
            {
                // The pause offers Continue and Abort, lists all the cable's fibers, and shows the
                // first IL fiber with its optical path. Live readings are enabled during the
                // pause.
                var realTimeStatus = new PausedStatus(new List<ETestBlockAction>() { ETestBlockAction.Continue, ETestBlockAction.Abort }, cable.Fibers.Select(cableFiber => cableFiber.Name), ilFibers.First().Name, fiberToOpticalPathMap[ilFibers.First().Name], "Make sure MTJ is connected to detector.", true);
                await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testProcedure, fiberToOpticalPathMap, realTimeStatus, true, testBlockStatusProgress, resultsProgress, cancellationToken);

                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return cableResults;
                }

                // Real-time cleanup runs only when the pause was not cancelled.
                await realTimeActionsRunner.CleanupTestRealTimeAsync(rlm, testProcedure, testBlockStatusProgress, cancellationToken);
            }

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return cableResults;
            }

            foreach (Fiber fiber in ilFibers)
            {
                // IL referencing does not use a length field, so null is passed here.
                var fiberResult = await TestFiber(rlm, testStateInformation, wizardData, testProcedure, cable, fiber, null, fiberToOpticalPathMap, false, promptMode, false, null, null, EMeasurementMode.Reference, testBlockStatusProgress, resultsProgress, cancellationToken);
                promptMode = EPromptMode.Normal;

                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return cableResults;
                }

                cableResults.Results.AddRange(fiberResult.Results);

                // Only the IL group stops at a failure; ReferenceRL always marks its results as
                // passed.
                if (fiberResult.Results.Any((result) => !result.Passed || !result.AdvancedSpecificationsPassed))
                {
                    break;
                }
            }

            return cableResults;
        }


        /// <summary>
        /// Checks that the fiber belongs to the cable, shows a prompt if the prompt mode asks for
        /// one, and routes the fiber to the meter in a retry loop. It then hands off to
        /// MeasureFiber or ReferenceFiber. It returns empty results on cancellation and for dark
        /// fibers without polarity capture.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> TestFiber(IRLM rlm, TestStateInformation testStateInformation, WizardData wizardData, TestProcedure testProcedure, Cable cable, Fiber fiber, PolarityCable polarityCable, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap, bool capturePolarityData, EPromptMode promptMode, bool realTimeEnabled, ILCompensationSettings ilCompensationSettings, CustomFieldValue lengthField, EMeasurementMode measurementMode, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            InternalRunnerServerRLMResults fiberResults = new InternalRunnerServerRLMResults();
            // Throws KeyNotFoundException if the fiber name has no optical path.
            FiberOpticalPath fiberOpticalPath = fiberToOpticalPathMap[fiber.Name];

            // Stays NaN unless the path has a TJ2 length but no TJ1 length. MeasureRL reads this
            // value only in that same case.
            double queriedMTJ1Length = double.NaN;

            // Membership is checked by fiber name, so renamed copies of a fiber still pass.
            if (!cable.Fibers.Any((cableFiber) => cableFiber.Name == fiber.Name))
            {
                throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("The specified fiber is not part of the specified cable. Fiber: {0}. Cable: {1}.", fiber.Name, cable.Name));
            }

            // ForcePrompt always prompts, Normal prompts only when the fiber has a prompt, and
            // SkipPrompt never prompts.
            if (((fiber.Prompt != null && promptMode == EPromptMode.Normal) || promptMode == EPromptMode.ForcePrompt))
            {
                // Falls back to a catalog-translated default text naming the cable.
                var prompt = fiber.Prompt?.Text ?? runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Connect cable {0} to RLM detector.", cable.Name);
                List<ETestBlockAction> options = new List<ETestBlockAction>() { ETestBlockAction.Continue, ETestBlockAction.Abort };

                // ChangeFiber is offered only with live measurement and when the cable has more
                // than one fiber to switch between.
                if (measurementMode == EMeasurementMode.Measurement && realTimeEnabled && cable.Fibers.Count() > 1)
                {
                    options.Add(ETestBlockAction.ChangeFiber);
                }

                var realTimeStatus = new PausedStatus(options, cable.Fibers.Select(cableFiber => cableFiber.Name), fiber.Name, fiberOpticalPath, prompt, measurementMode == EMeasurementMode.Measurement && realTimeEnabled);

                await realTimeActionsRunner.RunRealTimeAndWaitForAction(rlm, testProcedure, fiberToOpticalPathMap, realTimeStatus, true, testBlockStatusProgress, resultsProgress, cancellationToken);

                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return fiberResults;
                }

                await realTimeActionsRunner.CleanupTestRealTimeAsync(rlm, testProcedure, testBlockStatusProgress, cancellationToken);
            }

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return fiberResults;
            }

            // Dark fibers are skipped unless polarity data is being captured, in which case they
            // still go through switching and MeasureFiber.
            if (!capturePolarityData && fiber.IsDarkFiber)
            {
                return fiberResults;
            }

            // Retries routing until it succeeds, the operator aborts, or internal cancellation is
            // seen at the top. An OperationCanceledException is swallowed and the loop repeats, so
            // that top check is what ends it.
            while (true)
            {
                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return fiberResults;
                }

                try
                {
                    if (measurementMode == EMeasurementMode.Measurement && capturePolarityData)
                    {
                        // In polarity measurement, the laser is turned on at the IRDP wavelength
                        // at the same time as the switches change, and both must finish before
                        // continuing.
                        var turnOnLaser = rlm.TurnOnLaserAsync(((IRDP)rlm).Wavelength);
                        var changeSwitches = rlmCore.ChangeSwitchChannels(rlm, fiberOpticalPath.Switches, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

                        await Task.WhenAll(turnOnLaser, changeSwitches);
                    }
                    else
                    {
                        await rlmCore.ChangeSwitchChannels(rlm, fiberOpticalPath.Switches, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    }

                    // When only the TJ2 length is known, the meter's RL reference value is read
                    // and used as the MTJ1 length by MeasureRL.
                    if (!fiberOpticalPath.TJ1Length.HasValue && fiberOpticalPath.TJ2Length.HasValue)
                    {
                        queriedMTJ1Length = await rlm.GetRLReferenceAsync(runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    }

                    break;
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                    // Abort leaves the loop without returning; the cancellation check below
                    // decides whether to stop.
                    if (actionResult.Action == ETestBlockAction.Abort) break;
                    runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                }
            }

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return fiberResults;
            }

            // A one-based position in the whole cable, not in the list of fibers to run; the third
            // cable fiber gives 3. Only MeasureFiber uses it, as the polarity fiber index.
            var testingFiberIndex = cable.Fibers.IndexOf(fiber) + 1;
            // Only Abort is offered while readings are being taken.
            var runningStatus = new TestBlockStatus(EStatus.Running, new List<ETestBlockAction>() { ETestBlockAction.Abort });
            runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, runningStatus);

            switch (measurementMode)
            {
                case EMeasurementMode.Measurement:
                    fiberResults = await MeasureFiber(rlm, testStateInformation, testProcedure, fiber, polarityCable, testingFiberIndex, fiberOpticalPath, queriedMTJ1Length, capturePolarityData, ilCompensationSettings, lengthField, testBlockStatusProgress, resultsProgress, cancellationToken);
                    break;
                case EMeasurementMode.Reference:
                    fiberResults = await ReferenceFiber(rlm, wizardData, testProcedure, fiber, fiberOpticalPath, lengthField, testBlockStatusProgress, resultsProgress, cancellationToken);
                    break;
                default:
                    throw new Exception("Unreachable");
            }

            return fiberResults;
        }


        /// <summary>
        /// Takes one IL reference per wavelength the fiber lists, then at most one RL reference for
        /// the fiber. Every successful reading is reported and collected. Errors ask the operator
        /// whether to retry, and cancellation returns what was collected so far.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> ReferenceFiber(IRLM rlm, WizardData wizardData, TestProcedure testProcedure, Fiber fiber, FiberOpticalPath fiberOpticalPath, CustomFieldValue lengthField, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            InternalRunnerServerRLMResults fiberResults = new InternalRunnerServerRLMResults();
            TestReadingResult result = null;
            bool retry;

            if (MeasurementHelper.MeasurementsContainIL(fiber.Measurements))
            {
                // Wavelengths on a fiber are indexes into the procedure's wavelength list.
                foreach (var wavelengthIndex in fiber.Wavelengths)
                {
                    retry = true;
                    while (retry)
                    {
                        try
                        {
                            // ReferenceIL returns null when cancelled; the cancellation check
                            // below returns before that null can be reported.
                            result = await ReferenceIL(rlm, fiber, fiberOpticalPath, testProcedure.Wavelengths[wavelengthIndex], cancellationToken);
                            retry = false;
                        }
                        catch (Exception ex)
                        {
                            var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                            if (actionResult.Action == ETestBlockAction.Abort) retry = false;
                            else runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                        }
                    }

                    if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                    {
                        return fiberResults;
                    }

                    resultsProgress.Report(result);
                    fiberResults.Results.Add(result);
                }
            }

            if (MeasurementHelper.MeasurementsContainRL(fiber.Measurements))
            {
                retry = true;
                while (retry)
                {
                    try
                    {
                        // Auto measures the reference on the meter. Manual takes the stored MTJ1
                        // length from the equipment, and UserInput parses the Length custom field.
                        switch (wizardData.Equipment.MTJ1Mode)
                        {
                            case EMTJMode.Auto:
                                result = await ReferenceRL(rlm, fiber, cancellationToken);
                                break;
                            case EMTJMode.Manual:
                                result = GetManualRLReference(wizardData.Equipment, fiber);
                                break;
                            case EMTJMode.UserInput:
                                result = GetUserInputRLReference(fiber, lengthField);
                                break;
                            default:
                                throw new NotSupportedException($"Unsupported MTJ1 mode: {wizardData.Equipment.MTJ1Mode}.");
                        }

                        // Lengths obtained outside the meter must be loaded into it. Multimode
                        // RLM100 meters get the peak-height referencing call, except with an
                        // angled end A on a meter that supports peak-height modes. That support
                        // query runs only when the first two conditions hold.
                        if (wizardData.Equipment.MTJ1Mode != EMTJMode.Auto)
                        {
                            if (rlm.IsMultimodeRLM100() && wizardData.Assembly.TerminationTypeEndA == ETerminationType.Angled && await rlm.GetSupportsPeakHeightModesAsync(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider, cancellationToken))
                            {
                                await LoadRLReferenceToRLMAsync(rlm, result.Reading.Value);
                            }
                            else if (rlm.IsMultimodeRLM100())
                            {
                                await ReferenceMultimodePeakHeightAndSetReferenceLengthAsync(rlm, result.Reading.Value, cancellationToken);
                            }
                            else
                            {
                                await LoadRLReferenceToRLMAsync(rlm, result.Reading.Value);
                            }
                        }
                        retry = false;
                    }
                    catch (Exception ex)
                    {
                        var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                        if (actionResult.Action == ETestBlockAction.Abort) retry = false;
                        else runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                    }
                }

                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return fiberResults;
                }

                resultsProgress.Report(result);
                fiberResults.Results.Add(result);
            }
            return fiberResults;
        }

        /// <summary>
        /// Takes an IL reference on the path's detector at the given wavelength and returns null if
        /// cancelled. The runner core's internal token is the one passed to the meter.
        /// </summary>
        private async Task<TestReadingResult> ReferenceIL(IRLM rlm, Fiber fiber, FiberOpticalPath fiberOpticalPath, int wavelength, CancellationToken cancellationToken)
        {
            bool passed = true;
            double insertionLoss;

            try
            {
                insertionLoss = await ((IInsertionLossMeter)rlm).ReferenceILAsync(fiberOpticalPath.Detector, wavelength, true, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
            }
            catch (OperationCanceledException)
            {
                return null;
            }

            // Without an IL limit the reference always passes. With a limit of 0.3, a reading of
            // 0.25 passes and 0.35 fails, and a value equal to the limit passes.
            if (fiber.Evaluations != null && fiber.Evaluations.ContainsKey(EMeasurementType.IL))
            {
                passed = insertionLoss <= fiber.Evaluations[EMeasurementType.IL];
            }

            return new TestReadingResult(fiber.Name, EMeasurementMode.Reference, EMeasurementType.IL, wavelength, ReadingValue.FromDouble(insertionLoss), passed, true);
        }

        /// <summary>
        /// Takes the RL reference from the meter and returns null if cancelled. It is stored with
        /// wavelength -1 because one RL reference covers all wavelengths, and it is always marked
        /// as passed.
        /// </summary>
        private async Task<TestReadingResult> ReferenceRL(IRLM rlm, Fiber fiber, CancellationToken cancellationToken)
        {
            double returnLoss;

            try
            {
                returnLoss = await rlm.ReferenceRLAsync(runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
            }
            catch (OperationCanceledException)
            {
                return null;
            }

            return new TestReadingResult(fiber.Name, EMeasurementMode.Reference, EMeasurementType.RL, -1, ReadingValue.FromDouble(returnLoss), true, true);
        }

        /// <summary>
        /// An OperationCanceledException is swallowed; the caller's check of the internal token
        /// handles the stop.
        /// </summary>
        private async Task ReferenceMultimodePeakHeightAndSetReferenceLengthAsync(IRLM rlm, double length, CancellationToken cancellationToken)
        {
            try
            {
                await rlm.ReferenceMultimodePeakHeightAndSetReferenceLengthAsync(length, runnerComponentsProvider.CurrentRunnerCore.CatalogProvider, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Looks up the stored MTJ1 length at the same position as the fiber's name in
        /// Equipment.Fibers. With Fibers ["A", "B"] and lengths [2.1, 2.3], fiber B gets 2.3. Any
        /// exception from the lookup goes to ReferenceFiber's retry prompt.
        /// </summary>
        private TestReadingResult GetManualRLReference(Equipment equipment, Fiber fiber)
        {
            var value = equipment.MTJ1Lengths[equipment.Fibers.IndexOf(fiber.Name)] .Value;
            return new TestReadingResult(fiber.Name, EMeasurementMode.Reference, EMeasurementType.RL, -1, ReadingValue.FromDouble(value), true, true);
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Float, so "12.5" and "1.25e1" both
        /// give 12.5 whatever the locale. "12,5" throws FormatException, which ReferenceFiber turns
        /// into an operator prompt.
        /// </summary>
        private TestReadingResult GetUserInputRLReference(Fiber fiber, CustomFieldValue lengthField)
        {
            var value = double.Parse(lengthField.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            return new TestReadingResult(fiber.Name, EMeasurementMode.Reference, EMeasurementType.RL, -1, ReadingValue.FromDouble(value), true, true);
        }

        /// <summary>
        /// Writes the reference value into the meter; an OperationCanceledException is swallowed,
        /// as in the methods above.
        /// </summary>
        private async Task LoadRLReferenceToRLMAsync(IRLM rlm, double reference)
        {
            try
            {
                await rlm.SetRLReferenceAsync(reference, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Collects polarity mapping data first if requested. Then, for each wavelength, it reads
        /// IL and then RL, reporting and collecting each result. After all wavelengths it evaluates
        /// the fiber's advanced expressions over those readings and reports again the results whose
        /// advanced check failed.
        /// </summary>
        private async Task<InternalRunnerServerRLMResults> MeasureFiber(IRLM rlm, TestStateInformation testStateInformation, TestProcedure testProcedure, Fiber fiber, PolarityCable polarityCable, int polarityFiberIndex, FiberOpticalPath fiberOpticalPath, double queriedMTJ1Length, bool capturePolarityData, ILCompensationSettings ilCompensationSettings, CustomFieldValue lengthField, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            InternalRunnerServerRLMResults fiberResults = new InternalRunnerServerRLMResults();
            List<TestReadingResult> rlResults = null;
            TestReadingResult ilResult = null;
            IRDSP rdsp = rlm as IRDSP;
            bool retry;

            if (capturePolarityData)
            {
                retry = true;
                while (retry)
                {
                    try
                    {
                        // The status carries the absolute polarity fiber number. For example,
                        // Offset 8 with the cable's third fiber gives 11.
                        testBlockStatusProgress.Report(new TestingPolarityFibersStatus(polarityCable.Offset + polarityFiberIndex));
                        // Stores this fiber's mapping data on the meter.
                        // RunStateActionsAndGetNextStateAsync processes it for the whole cable
                        // once all fibers are done.
                        await rdsp.CollectOutputMappingDataAsync(polarityCable.Index, polarityFiberIndex, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                        retry = false;
                    }
                    catch (Exception ex)
                    {
                        var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                        if (actionResult.Action == ETestBlockAction.Abort) retry = false;
                        else runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                    }
                }
            }

            if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
            {
                return fiberResults;
            }

            // Cancellation is checked before each wavelength, so earlier wavelengths' readings are
            // returned when a stop comes part way through.
            foreach (var wavelengthIndex in fiber.Wavelengths)
            {
                if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                {
                    return fiberResults;
                }

                if (MeasurementHelper.MeasurementsContainIL(fiber.Measurements))
                {
                    retry = true;
                    while (retry)
                    {
                        try
                        {
                             // MeasureIL returns null when cancelled; the check below returns
                             // before that null can be reported.
                             ilResult = await MeasureIL(rlm, fiber, fiberOpticalPath, testProcedure.Wavelengths[wavelengthIndex], cancellationToken);
                             retry = false;
                        }
                        catch (Exception ex)
                        {
                            var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                            if (actionResult.Action == ETestBlockAction.Abort) retry = false;
                            else runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                        }
                    }

                    if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                    {
                        return fiberResults;
                    }

                    resultsProgress.Report(ilResult);
                    fiberResults.Results.Add(ilResult);
                }

                if (MeasurementHelper.MeasurementsContainRL(fiber.Measurements))
                {
                    retry = true;
                    while (retry)
                    {
                        try
                        {
                            // One RL read can give several results, one per non-IL measurement
                            // type, plus a Length result at the first procedure wavelength.
                            rlResults = await MeasureRL(rlm, testProcedure, fiber, fiberOpticalPath, queriedMTJ1Length, testProcedure.Wavelengths[wavelengthIndex], cancellationToken);
                            retry = false;
                        }
                        catch (Exception ex)
                        {
                            var actionResult = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(ex, testBlockStatusProgress);
                            if (actionResult.Action == ETestBlockAction.Abort) retry = false;
                            else runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                        }
                    }

                    if (runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken.IsCancellationRequested)
                    {
                        return fiberResults;
                    }

                    foreach (var result in rlResults)
                    {
                        resultsProgress.Report(result);
                        fiberResults.Results.Add(result);
                    }
                }
            }

            // Marks that new IL/RL readings exist which have not yet been reported.
            testStateInformation.UnreportedILRLResults = true;

            // Each expression is evaluated over all of this fiber's results. When
            // user-input-length IL compensation is on, the Length field's text goes along, so
            // lengthField must not be null then.
            foreach (PassFailExpression specification in fiber.AdvancedSpecifications)
            {
                PassFailExpressionResult result;

                if (ilCompensationSettings != null && ilCompensationSettings.UseUserInputLength)
                {
                    result = await passFailExpressionEvaluator.EvaluateAsync(fiberResults.Results, specification, lengthField.Value);
                }
                else
                {
                    result = await passFailExpressionEvaluator.EvaluateAsync(fiberResults.Results, specification);
                }

                // Keyed by the expression text, so two specifications with the same text keep only
                // the later outcome.
                fiberResults.AdvancedSpecificationResults[result.PassFailExpression.Expression] = result.Passed;
            }

            // Results whose AdvancedSpecificationsPassed is false after the expressions have run
            // are sent through resultsProgress a second time.
            foreach (var result in fiberResults.Results)
            {
                if (!result.AdvancedSpecificationsPassed)
                {
                    resultsProgress.Report(result);
                }
            }

            return fiberResults;
        }

        /// <summary>
        /// Reads IL on the path's detector at the given wavelength and scores it against the
        /// fiber's IL limit. It returns null when cancelled.
        /// </summary>
        private async Task<TestReadingResult> MeasureIL(IRLM rlm, Fiber fiber, FiberOpticalPath fiberOpticalPath, int wavelength, CancellationToken cancellationToken)
        {
            double insertionLoss;

            try
            {
                insertionLoss = await ((IInsertionLossMeter)rlm).ReadILAsync(fiberOpticalPath.Detector, wavelength, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
            }
            catch (OperationCanceledException)
            {
                return null;
            }

            bool passed = passFailSpecificationEvaluator.Evaluate(fiber, EMeasurementType.IL, insertionLoss);

            return new TestReadingResult(fiber.Name, EMeasurementMode.Measurement, EMeasurementType.IL, wavelength, ReadingValue.FromDouble(insertionLoss), passed, true);
        }

        /// <summary>
        /// Chooses the ReadRLAsync overload from the known jumper lengths. Both lengths known uses
        /// TJ1 and TJ2, only TJ1 uses TJ1, and only TJ2 uses the queried MTJ1 length with TJ2. With
        /// neither known, only the wavelength is passed. Cancellation returns an empty list rather
        /// than null.
        /// </summary>
        private async Task<List<TestReadingResult>> MeasureRL(IRLM rlm, TestProcedure testProcedure, Fiber fiber, FiberOpticalPath fiberOpticalPath, double queriedMTJ1Length, int wavelength, CancellationToken cancellationToken)
        {
            RLReading rl;
            List<TestReadingResult> results = new List<TestReadingResult>();

            try
            {
                if (fiberOpticalPath.TJ1Length.HasValue && fiberOpticalPath.TJ2Length.HasValue)
                {
                    rl = await rlm.ReadRLAsync(wavelength, fiberOpticalPath.TJ1Length.Value, fiberOpticalPath.TJ2Length.Value, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                }
                else if (fiberOpticalPath.TJ1Length.HasValue)
                {
                    rl = await rlm.ReadRLAsync(wavelength, fiberOpticalPath.TJ1Length.Value, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                }
                else if (!fiberOpticalPath.TJ1Length.HasValue && fiberOpticalPath.TJ2Length.HasValue)
                {
                    rl = await rlm.ReadRLAsync(wavelength, queriedMTJ1Length, fiberOpticalPath.TJ2Length.Value, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                }
                else
                {
                    rl = await rlm.ReadRLAsync(wavelength, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                return results;
            }

            // Every listed type except IL becomes a result from the same reading. Except also
            // removes duplicates, so [IL, RL, RL] yields a single RL.
            var measurementsToProcess = fiber.Measurements.Except(new EMeasurementType[] { EMeasurementType.IL });

            results = measurementsToProcess.Select((measurement) =>
            {
                ReadingValue readingValue = MeasurementHelper.GetRLMeasurementValue(rl, measurement);

                bool passed = passFailSpecificationEvaluator.Evaluate(fiber, measurement, readingValue.Value);

                return new TestReadingResult(fiber.Name, EMeasurementMode.Measurement, measurement, wavelength, readingValue, passed, true);
            })
                .ToList();

            // The DUT length is added only at the procedure's first wavelength and is always
            // marked as passed. A fiber that never uses wavelength index 0 gets no length result.
            if (testProcedure.ShowDUTLength && wavelength == testProcedure.Wavelengths[0])
            {
                var lengthResult = new TestReadingResult(fiber.Name, EMeasurementMode.Measurement, EMeasurementType.Length, wavelength, MeasurementHelper.GetRLMeasurementValue(rl, EMeasurementType.Length), true, true);
                results.Add(lengthResult);
            }

            return results;
        }
    }
}
