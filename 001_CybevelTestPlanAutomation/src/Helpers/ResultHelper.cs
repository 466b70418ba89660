/*
 * Decides whether a run's results cover the whole test structure. For IL and RL, a cable is
 * partial when any of its fibers has no measurement with a matching Fiber name. For polarity, a
 * cable is partial when none of its mapping results found a detector. Each Is method reports
 * whether the matching list of partial cables is non-empty.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Helpers
{
    internal class ResultHelper
    {
        /// <summary>
        /// End B only here means the fiber name has no lowercase "a" (an ordinal, case-sensitive
        /// check); e.g. "3b" qualifies and "3a" does not.
        /// </summary>
        public static bool IsEndBOnlyResult(IReadingResult result)
        {
            return !result.Fiber.Contains("a");
        }

        public static bool IsPartialILRLResult(IReadOnlyList<Cable> testStructure, InternalRunnerServerRLMResults results)
        {
            return InternalPartialILRLResultHelper(testStructure, results, out _);
        }

        public static List<Cable> GetPartialResultCables(IReadOnlyList<Cable> testStructure, InternalRunnerServerRLMResults results)
        {
            InternalPartialILRLResultHelper(testStructure, results, out var partialCables);
            return partialCables;
        }

        private static bool InternalPartialILRLResultHelper(IReadOnlyList<Cable> testStructure, InternalRunnerServerRLMResults results, out List<Cable> partialCables)
        {
            // A null or empty structure, or no results at all, counts as not partial and yields an
            // empty list, rather than marking every cable partial.
            if (testStructure == null || testStructure.Count == 0 || results.Results.Count == 0)
            {
                partialCables = new List<Cable>();
                return false;
            }

            // Fiber names are compared exactly, and repeated measurements of one fiber collapse
            // into a single set entry.
            var fibersWithMeasurements = results.Results.Select(measurement => measurement.Fiber).ToHashSet();

            partialCables = testStructure
                .Where(cable => cable.Fibers.Any(fiber => !fibersWithMeasurements.Contains(fiber.Name)))
                .ToList();

            return partialCables.Count > 0;
        }

        public static bool IsPartialPolarityResult(IReadOnlyList<PolarityCable> polarityStructure, PolarityResult result)
        {
            return GetPartialPolarityResultCables(polarityStructure, result).Count > 0;
        }

        public static List<PolarityCable> GetPartialPolarityResultCables(IReadOnlyList<PolarityCable> polarityStructure, PolarityResult result)
        {
            if (polarityStructure == null || polarityStructure.Count == 0 || result.MappingResults.Count == 0)
            {
                return new List<PolarityCable>();
            }

            // Each cable takes its slice of the flat MappingResults by Offset and NumberOfFibers;
            // e.g. Offset 12 with 12 fibers takes entries 12 to 23, and a slice past the end is
            // empty.
            var polarityResultsByCable = polarityStructure
                .Select(cable => result.MappingResults.Skip(cable.Offset).Take(cable.NumberOfFibers).ToList())
                .ToList();

            // All is true on an empty slice, so a cable whose slice lies beyond the results also
            // counts as partial.
            return polarityStructure
                .Where((_, index) => polarityResultsByCable[index].All(res => !res.MappedDetector.HasValue))
                .ToList();
        }
    }
}
