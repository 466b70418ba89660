/*
 * Turns one RLM test run into a ServerRLMResults record. The shared core fills the device, DUT,
 * plan, block and custom-field values, and the converter turns the readings into nested result
 * values. A pass/fail map is then built from each fiber's limits, and advanced-specification
 * outcomes are merged into it. Last, the overall status is set to Fail, Incomplete or Pass. Only
 * the first procedure of the block's specification is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Builds server RLM results.
    /// </summary>
    internal class RLMServerResultsBuilder : IServerResultsBuilder<IRLM, ServerRLMResults, InternalRunnerServerRLMResults>
    {
        private readonly ResultsToServerResultsConverter resultsToServerResultsConverter;
        private readonly ResultToExpressionTextConverter resultToExpressionTextConverter;
        private readonly ServerResultsBuilderCore serverResultsBuilderCore;
        private readonly bool useNullReadingValues;

        public RLMServerResultsBuilder(bool useNullReadingValues)
        {
            resultsToServerResultsConverter = new ResultsToServerResultsConverter();
            resultToExpressionTextConverter = new ResultToExpressionTextConverter();
            serverResultsBuilderCore = new ServerResultsBuilderCore();
            this.useNullReadingValues = useNullReadingValues;
        }

        public ServerRLMResults BuildResults(IRLM rlm, string dutSerialNumber, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, InternalRunnerServerRLMResults testResults)
        {
            ServerRLMResults serverRLMResults = new ServerRLMResults();

            serverResultsBuilderCore.SetServerResultsProperties(serverRLMResults, rlm, dutSerialNumber, testBlock, customFields);

            serverRLMResults.Results = resultsToServerResultsConverter.ConvertResults(testResults.Results, useNullReadingValues);

            // Keys are expression texts built from each reading, its comparison and its fiber's
            // limit; each value is that reading's Passed flag.
            serverRLMResults.PassFailResults = BuildFiberPassFailResults(testBlock.Specification.Procedures[0].TestStructure, testResults.Results);

            foreach (var advancedPassFailResult in testResults.AdvancedSpecificationResults)
            {
                // The indexer is used rather than Add, so an advanced key equal to a fiber-limit
                // key overwrites that entry instead of throwing.
                serverRLMResults.PassFailResults[advancedPassFailResult.Key] = advancedPassFailResult.Value;
            }

            // Dark fibers are left out, so they need no readings for the run to count as complete.
            var allTestedFibers = testBlock.Specification.Procedures[0].TestStructure.SelectMany(cable => cable.Fibers).
                Where(fiber => !fiber.IsDarkFiber).
                Select(fiber => fiber.Name).
                ToHashSet(StringComparer.Ordinal);
            // Ordinal sets compare names case-sensitively and count each fiber once, so IL and RL
            // readings for one fiber add one entry.
            var testedFibers = testResults.Results.Select(testResult => testResult.Fiber).ToHashSet(StringComparer.Ordinal);

            // This is also false when readings name a fiber outside the expected set, not only
            // when an expected fiber is missing.
            var fibersProperlyReported = allTestedFibers.SetEquals(testedFibers);

            // Failure outranks incompleteness, so one failed reading gives Fail even while fibers
            // are still missing.
            if (testResults.Results.Any(testResult => !testResult.Passed || !testResult.AdvancedSpecificationsPassed))
            {
                serverRLMResults.OverallPassed = false;
                serverRLMResults.TestStatus = ETestStatus.Fail;
            }
            else if (!fibersProperlyReported)
            {
                serverRLMResults.OverallPassed = false;
                serverRLMResults.TestStatus = ETestStatus.Incomplete;
            }
            else
            {
                serverRLMResults.OverallPassed = true;
                serverRLMResults.TestStatus = ETestStatus.Pass;
            }

            return serverRLMResults;
        }

        /// <summary>
        /// Makes one entry per non-Length reading. First throws if a reading names a fiber absent
        /// from the structure, and Add throws if two readings give the same key.
        /// </summary>
        private Dictionary<string, bool> BuildFiberPassFailResults(List<Cable> testStructure, List<TestReadingResult> testResults)
        {
            var passFailResults = new Dictionary<string, bool>();
            foreach (var testResult in testResults)
            {
                var expressionText = resultToExpressionTextConverter.Convert(testResult, neverFlip: false);
                // Insertion loss must be at or below its limit; Length has no limit and is skipped;
                // any other type must be at or above.
                if (testResult.MeasurementType == EMeasurementType.IL)
                    expressionText += "<=";
                else if (testResult.MeasurementType == EMeasurementType.Length)
                    continue;
                else
                    expressionText += ">=";

                var testFiber = testStructure.SelectMany(cable => cable.Fibers).
                    First(testFiber => testFiber.Name == testResult.Fiber);

                // The limit is written in invariant culture, so a limit of 0.75 always adds
                // "0.75", giving text ending in "<=0.75" for an IL reading.
                expressionText += testFiber.Evaluations[testResult.MeasurementType].ToString(CultureInfo.InvariantCulture);

                passFailResults.Add(expressionText, testResult.Passed);
            }
            return passFailResults;
        }
    }
}
