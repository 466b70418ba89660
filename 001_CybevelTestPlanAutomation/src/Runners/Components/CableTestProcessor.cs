/*
 * Picks which fibers of a cable to measure on this pass, and whether a cable index takes part in
 * polarity testing. Fiber choice works from the previous IL/RL results and, when polarity testing
 * is integrated, from the polarity mapping and the data-collection status that the rdsp reports.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class CableTestProcessor
    {
        /// <summary>
        /// The branches are checked in order, so the Reference plus ILOnly case wins even when
        /// onlyTestFailedFibers is set. When neither case applies, the cable's own Fibers list is
        /// returned unchanged.
        /// </summary>
        public IReadOnlyList<Fiber> DetermineCableFibersToTest(
            Cable cable,
            InternalRunnerServerRLMResults ilrlResults,
            IPolarityResult polarityResult,
            EMeasurementMode measurementMode,
            bool onlyTestFailedFibers,
            bool intergratedPolarityTest,
            bool ILOnly,
            IRDSP rdsp)
        {
            // A fiber is kept if it has no result, has a failed or advanced-spec-failed result, or
            // already asks for IL, and it is rebuilt with IL as its only measurement. For example,
            // a passed fiber measuring {RL} is dropped, while a passed {IL, RL} fiber is kept as
            // {IL}.
            if (measurementMode == EMeasurementMode.Reference && ILOnly)
            {
                return cable.Fibers.Where(fiber => !ilrlResults.Results.Any(result => result.Fiber == fiber.Name) ||
                    ilrlResults.Results.Any(result => result.Fiber == fiber.Name && (!result.Passed || !result.AdvancedSpecificationsPassed)) ||
                    fiber.Measurements.Contains(EMeasurementType.IL))
                    .Select(fiber => new Fiber(fiber.Name,
                                                     new List<EMeasurementType>() { EMeasurementType.IL },
                                                     fiber.Wavelengths,
                                                     fiber.Evaluations,
                                                     fiber.Prompt,
                                                     fiber.AdvancedSpecifications)).ToList();
            }

            // With integrated polarity and a polarity result present, a fiber is also retested
            // when one of two things holds: the mapping for its FiberNumber channel has not passed
            // (a null Passed counts as failed), or the rdsp reports no mapping data for its
            // 1-based position in the cable.
            if (onlyTestFailedFibers)
            {
                return cable.Fibers.Where(fiber => !ilrlResults.Results.Any(result => result.Fiber == fiber.Name) ||
                    ilrlResults.Results.Any(result => result.Fiber == fiber.Name && (!result.Passed || !result.AdvancedSpecificationsPassed))
                    || (intergratedPolarityTest
                    && polarityResult != null
                    && (!polarityResult.MappingResults.First(outputMappingResult => outputMappingResult.Channel == fiber.FiberNumber).Passed.GetValueOrDefault()
                    || !rdsp.GetOutputMappingDataCollected(cable.Index, cable.Fibers.IndexOf(fiber) + 1)))).ToList();
            }

            return cable.Fibers;
        }

        public bool DetermineIfTestingPolarityCable(
            int cableIndex,
            IReadOnlyList<PolarityCable> polarityStructure,
            bool integratedPolarityTest)
        {
            // True only when a polarity structure exists, it covers this cable index, and
            // integrated polarity testing is on.
            if (polarityStructure != null && cableIndex < polarityStructure.Count)
            {
                return integratedPolarityTest;
            }

            return false;
        }
    }
}
