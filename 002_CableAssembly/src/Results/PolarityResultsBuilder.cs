/*
 * Creates one untested polarity row per entry in the first procedure's polarity mapping.
 */
namespace CableAssembly.Results;

using Cybevel.TestPlanAutomation.TestPlans.Results;

using System;
using System.Collections.Generic;
using System.Linq;
using Cybevel.TestPlanAutomation.TestPlans;

class PolarityResultsBuilder
{
    public List<PolarityResultEntry> BuildPolarityResultEntries(TestBlock testBlock)
    {
        var entries = new List<PolarityResultEntry>();

        // Only Polarity and PolarityAndILRL blocks carry a polarity mapping.
        if (testBlock.Type != ETestBlockType.Polarity && testBlock.Type != ETestBlockType.PolarityAndILRL)
        {
            throw new ArgumentException("Test block is not a polarity test block.");
        }

        var polarityMapping = testBlock.Specification.Procedures[0].PolarityMapping;
        for (int i = 0; i < polarityMapping.Count(); i++)
        {
            // Channels are numbered from 1. For example, a mapping of [3, 1, 2] gives channel 1
            // expecting detector 3, and channel 3 expecting detector 2.
            entries.Add(new PolarityResultEntry(i + 1, polarityMapping[i]));
        }

        return entries;
    }
}
