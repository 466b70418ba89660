/*
 * Holds a list of test readings and a name-to-flag map of advanced specification results; both
 * start empty and have private setters, so callers fill them in place.
 */
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    internal class InternalRunnerServerRLMResults
    {
        public InternalRunnerServerRLMResults()
        {
            Results = new List<TestReadingResult>();
            AdvancedSpecificationResults = new Dictionary<string, bool>();
        }

        public List<TestReadingResult> Results { get; private set; }

        public Dictionary<string, bool> AdvancedSpecificationResults { get; private set; }
    }
}
