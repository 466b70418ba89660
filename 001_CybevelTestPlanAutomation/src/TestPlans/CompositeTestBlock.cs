/*
 * Combines an ILRL block and a Polarity block into one PolarityAndILRL block that runs on the ILRL
 * block's specification and display mode, while keeping the original blocks in TestBlocks.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    using System.Linq;

    public class CompositeTestBlock : TestBlock
    {
        internal CompositeTestBlock(IReadOnlyList<TestBlock> testBlocks, string name)
        {
            ID = -1;
            Type = ETestBlockType.PolarityAndILRL;
            CableCoreSize = testBlocks.First().CableCoreSize;
            Name = name;
            UUID = null;
            Version = 1;
            // First throws InvalidOperationException if no ILRL or no Polarity block is present;
            // with several of a kind the earliest wins, and CableCoreSize comes from the list's
            // first element.
            var ilrlTestBlock = testBlocks.First(testBlock => testBlock.Type == ETestBlockType.ILRL);
            var polarityTestBlock = testBlocks.First(testBlock => testBlock.Type == ETestBlockType.Polarity);
            // Runs before the specification is taken on the next line, so that specification
            // carries the polarity block's first-procedure mapping.
            ilrlTestBlock.Specification.Procedures[0].PolarityMapping = polarityTestBlock.Specification.Procedures[0].PolarityMapping;
            Specification = ilrlTestBlock.Specification;
            RealTimeDisplayMode = ilrlTestBlock.RealTimeDisplayMode;
            TestBlocks = testBlocks.ToList();
        }

        [Obsolete("For deserialization only", error: true)]
        public CompositeTestBlock()
        {
        }

        [JsonInclude]
        [Cybevel.Core.Attributes.JsonRequired]
        public IReadOnlyList<TestBlock> TestBlocks { get; private set; }
    }
}
