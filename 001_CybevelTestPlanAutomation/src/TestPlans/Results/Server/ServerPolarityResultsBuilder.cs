/*
 * Turns a polarity mapping result into a ServerPolarityResults record. Only mappings whose Passed
 * is set are reported, and their detectors and channels become two parallel lists. The status is
 * Fail if any reported mapping failed, Incomplete if the run's own Passed is still null, and Pass
 * otherwise.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.Servers;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Server
{
    internal class ServerPolarityResultsBuilder : IServerResultsBuilder<IPTM, ServerPolarityResults, IPolarityResult>
    {
        private readonly ServerResultsBuilderCore serverResultsBuilderCore;

        public ServerPolarityResultsBuilder()
        {
            serverResultsBuilderCore = new ServerResultsBuilderCore();
        }

        public ServerPolarityResults BuildResults(IPTM ptm, string dutSerialNumber, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IPolarityResult testResults)
        {
            // Mappings with a null Passed are not complete and are left out of both lists and the
            // failure check.
            List<OutputMappingResult> completedPolarityResults = testResults.MappingResults.Where(mappingResult => mappingResult.Passed != null).ToList();
            ServerPolarityResults serverPolarityResults = new ServerPolarityResults();

            serverResultsBuilderCore.SetServerResultsProperties(serverPolarityResults, ptm, dutSerialNumber, testBlock, customFields);

            // Both lists come from the same filtered list in the same order, so they stay
            // index-aligned; a completed mapping with no detector is written as 0.
            serverPolarityResults.DetectedPolarityMap = completedPolarityResults.Select(mappingResult => mappingResult.MappedDetector.GetValueOrDefault()).ToList();
            serverPolarityResults.PolarityFibers = completedPolarityResults.Select(mappingResult => mappingResult.Channel).ToList();

            // A null overall Passed means the run has not finished, but a failed mapping is
            // checked first and still gives Fail.
            var runFinished = testResults.Passed != null;
            if (completedPolarityResults.Any(completedPolarityResult => completedPolarityResult.Passed == false))
            {
                serverPolarityResults.OverallPassed = false;
                serverPolarityResults.TestStatus = ETestStatus.Fail;
            }
            else if (!runFinished)
            {
                serverPolarityResults.OverallPassed = false;
                serverPolarityResults.TestStatus = ETestStatus.Incomplete;
            }
            else
            {
                serverPolarityResults.OverallPassed = true;
                serverPolarityResults.TestStatus = ETestStatus.Pass;
            }

            return serverPolarityResults;
        }
    }
}
