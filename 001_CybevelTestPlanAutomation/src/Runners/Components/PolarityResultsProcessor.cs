/*
 * Moves polarity results between the whole multi-cable result and single-cable slices. The update
 * method writes one cable's detector mappings into the full result at the cable's offset and
 * reports them. The slicing method cuts a cable's range back out of a full result using the same
 * offset.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Linq;


namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class PolarityResultsProcessor
    {
        public void UpdatePolarityCableResultsAndReport(PolarityResult targetPolarityResult, PolarityCable? polarityCable, PolarityResult sourcePolarityResult, IProgress<IPolarityResult>? ptmResultsProgress)
        {
            // NOTE: reports individual-structure results
            if (polarityCable is not null)
            {
                // Writes nothing and reports nothing when no cable is given. Only the mapped
                // detectors are copied, placed starting at the cable's offset.
                targetPolarityResult.UpdateResults(sourcePolarityResult.MappingResults.Select(outputMappingResult => outputMappingResult.MappedDetector).ToList(), polarityCable.Offset);
                ptmResultsProgress?.Report(sourcePolarityResult);
            }
        }

        public PolarityResult GetPolarityCableResults(PolarityResult fullPolarityResults, PolarityCable polarityCable)
        {
            // Example: Offset 12 and NumberOfFibers 12 over 24 mappings yield entries 12 to 23. If
            // fewer mappings exist, Skip and Take return a shorter list instead of throwing.
            return new PolarityResult(fullPolarityResults.MappingResults.Skip(polarityCable.Offset).Take(polarityCable.NumberOfFibers).ToList());
        }
    }
}
