/*
 * Classifies a DUT's stored ILRL and polarity results against a test block, both at block level
 * and per cable. A composite block is replaced by its child blocks, and a stored record belongs to
 * a block only when both the parent test plan UUID and the block name match. The ILRL path
 * converts server results through the converter field and walks the readings in fiber order, cable
 * by cable. The polarity path compares detected and expected mappings at each cable's offset. Both
 * per-cable paths return ResultsStateWithDetails, whose aggregate EResultsState is the kind of
 * value DetermineDetailedDUTResultsStateForTestBlock takes as input.
 */
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Analysis
{
    public class DUTResultsAnalyzer
    {
        /// <summary>
        /// Turns ILRL server results into runner readings. The public constructor builds one with a
        /// PassFailSpecificationEvaluator, and the internal constructor takes the converter it is
        /// given.
        /// </summary>
        readonly ServerResultsToRunnerResultsConverter serverResultsToRunnerResultsConverter;

        public DUTResultsAnalyzer()
        {
            serverResultsToRunnerResultsConverter = new ServerResultsToRunnerResultsConverter(new PassFailSpecificationEvaluator());
        }

        internal DUTResultsAnalyzer(ServerResultsToRunnerResultsConverter serverResultsToRunnerResultsConverter)
        {
            this.serverResultsToRunnerResultsConverter = serverResultsToRunnerResultsConverter;
        }

        /// <summary>
        /// Results of a kind count only if the block, or one of its children, needs that kind, so
        /// polarity results for an ILRL-only block do not count as existing. Matching results win
        /// over results from another plan. A null dutResults gives NoDUTResultsExistForTestBlock.
        /// </summary>
        public EDUTResultsStateForTestBlock DetermineDUTResultsStateForTestBlock(CombinedDUTResults dutResults, TestBlock testBlock)
        {
            var testBlocks = GetTestBlocks(testBlock);

            var testBlockRequiresILRL = TestBlockRequiresILRL(testBlocks);
            var testBlockRequiresPolarity = TestBlockRequiresPolarity(testBlocks);
            
            // Only existence is checked here; whether the results are complete is left to the
            // detailed method.
            var hasILRLResults = HasResultsForTestBlock(dutResults?.ILRLResults?.TestInformation, testBlocks) &&
                                 testBlockRequiresILRL;
            var hasPolarityResults = HasResultsForTestBlock(dutResults?.PolarityResults?.TestInformation, testBlocks) &&
                                     testBlockRequiresPolarity;

            if (hasILRLResults || hasPolarityResults)
            {
                return EDUTResultsStateForTestBlock.DUTResultsExistForTestBlock;
            }
            if (HasResultsForDifferentTestPlan(dutResults, testBlocks))
            {
                return EDUTResultsStateForTestBlock.DUTResultsExistForDifferentTestPlan;
            }
            
            return EDUTResultsStateForTestBlock.NoDUTResultsExistForTestBlock;
        }

        /// <summary>
        /// The checks run in order. Any PartialResults means the test is incomplete. Otherwise the
        /// test is complete when every required kind has FullResults. Otherwise FullResults for
        /// either kind still means incomplete. Only after that are results from other plans
        /// considered. Example: a PolarityAndILRL block with ILRL FullResults and polarity
        /// NoResults fails the second check, so the third check makes it TestIncomplete. A block
        /// that needs neither kind, and has no PartialResults input, is TestComplete.
        /// </summary>
        internal EFullDUTResultsStateForTestBlock DetermineDetailedDUTResultsStateForTestBlock(CombinedDUTResults dutResults,TestBlock testBlock, EResultsState ilrlResultsStateForTestBlock, EResultsState polarityResultsStateForTestBlock)
        {
            var compositeTestBlocks = GetTestBlocks(testBlock);
            var testBlockRequiresILRL = TestBlockRequiresILRL(compositeTestBlocks);
            var testBlockRequiresPolarity = TestBlockRequiresPolarity(compositeTestBlocks);

            if (ilrlResultsStateForTestBlock == EResultsState.PartialResults || polarityResultsStateForTestBlock == EResultsState.PartialResults)
            {
                return EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestIncomplete;
            }
            
            if ((!testBlockRequiresILRL || (ilrlResultsStateForTestBlock == EResultsState.FullResults)) &&
                (!testBlockRequiresPolarity || (polarityResultsStateForTestBlock == EResultsState.FullResults)))
            {
                return EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestComplete;
            }
            
            if (ilrlResultsStateForTestBlock == EResultsState.FullResults || polarityResultsStateForTestBlock == EResultsState.FullResults)
            {
                return EFullDUTResultsStateForTestBlock.DUTResultsExistForTestBlock_TestIncomplete;
            }
            
            if (HasResultsForDifferentTestPlan(dutResults, compositeTestBlocks))
            {
                return EFullDUTResultsStateForTestBlock.DUTResultsExistForDifferentTestPlan;
            }

            return EFullDUTResultsStateForTestBlock.NoDUTResultsExistForTestBlock;
        }

        /// <summary>
        /// A composite yields its child list as it is, and any other block is wrapped in a one-item
        /// list so the checks treat both alike. Only one level is unwrapped.
        /// </summary>
        IReadOnlyList<TestBlock> GetTestBlocks(TestBlock testBlock)
        {
            if (testBlock is CompositeTestBlock compositeTestBlock)
            {
                return compositeTestBlock.TestBlocks;
            }

            var list = new List<TestBlock>
            {
                testBlock
            };
            
            return list;
        }
        
        /// <summary>
        /// True when any stored record has the same plan UUID and block name as one of the blocks.
        /// A null record collection gives false.
        /// </summary>
        bool HasResultsForTestBlock(IEnumerable<TestInformation> testInformation, IReadOnlyList<TestBlock> testBlocks)
        {
            return testInformation?.Any(previousTestInfo => testBlocks.Any(testBlock => previousTestInfo.TestPlanUUID == testBlock.ParentTestPlan.UUID && previousTestInfo.TestBlockName == testBlock.Name)) ?? false;
        }

        /// <summary>
        /// PolarityAndILRL counts for both kinds, so a combined block requires ILRL and polarity
        /// results alike.
        /// </summary>
        bool TestBlockRequiresILRL(IReadOnlyList<TestBlock> testBlocks)
        {
            return testBlocks.Any(tb => tb.Type == ETestBlockType.ILRL || tb.Type == ETestBlockType.PolarityAndILRL);
        }

        bool TestBlockRequiresPolarity(IReadOnlyList<TestBlock> testBlocks)
        {
            return testBlocks.Any(tb => tb.Type == ETestBlockType.Polarity || tb.Type == ETestBlockType.PolarityAndILRL);
        }

        /// <summary>
        /// Builds one CableResultsState per cable in the first procedure of the first ILRL-capable
        /// block. Without matching results every cable is NoResults. With no ILRL-capable block the
        /// list is empty, which ResultsStateWithDetails reads as NoResults.
        /// </summary>
        internal ResultsStateWithDetails<Cable> DetermineILRLResultsStateForTestBlock(CombinedDUTResults dutResults, TestBlock testBlock)
        {
            // This cursor into the converted readings is passed by ref, so each cable continues
            // where the previous one stopped. The readings must therefore come in the same fiber
            // order as the test structure.
            var resultsIndex = 0;
            var cableResults = new List<CableResultsState<Cable>>();
            
            var testBlocks = GetTestBlocks(testBlock);
            
            var foundTestBlock = testBlocks.FirstOrDefault(testBlockToCheck => testBlockToCheck.Type == ETestBlockType.ILRL || testBlockToCheck.Type == ETestBlockType.PolarityAndILRL);
            // Only the first procedure's structure is used; this stays null when no child block is
            // of type ILRL or PolarityAndILRL.
            var ilrlCables = foundTestBlock?.Specification.Procedures[0].TestStructure;
            
            if (!HasResultsForTestBlock(dutResults?.ILRLResults?.TestInformation, testBlocks))
            {
                return ilrlCables == null ? new ResultsStateWithDetails<Cable>(new List<CableResultsState<Cable>>()) : new ResultsStateWithDetails<Cable>(ilrlCables.Select(cable => new CableResultsState<Cable>(cable, EResultsState.NoResults, EPassFailState.None)).ToList());
            }

            // Readings are converted in the context of the ILRL-capable block found above.
            var testResults = serverResultsToRunnerResultsConverter.ConvertResults(dutResults.ILRLResults, foundTestBlock).Results;
            // FastFail decides whether readings missing after a failure still allow the cable to
            // count as complete.
            var fastFail = foundTestBlock.Specification.Procedures[0].FastFail;
            foreach (var cable in foundTestBlock.Specification.Procedures[0].TestStructure)
            {
                var cableResultsState = DetermineCableResultsState(cable, testResults, fastFail, ref resultsIndex);
                cableResults.Add(cableResultsState);
            }
            
            return new ResultsStateWithDetails<Cable>(cableResults);
        }

        /// <summary>
        /// Walks the cable's non-dark fibers in order and consumes every consecutive reading whose
        /// Fiber equals the fiber name. A failure of either the basic or the advanced specification
        /// makes the cable Fail. Example: fibers A and B with readings A, A, C. A consumes two
        /// readings, B meets C, and the cable is PartialResults with A's verdict.
        /// </summary>
        CableResultsState<Cable> DetermineCableResultsState(Cable cable, List<TestReadingResult> results, bool isFastFail, ref int currentResultsIndex)
        {
            var passFailState = EPassFailState.Pass;
            bool foundResults = false;

            foreach (var fiber in cable.Fibers)
            {
                if (!fiber.IsDarkFiber)
                {
                    // The reading for this fiber must sit exactly at the cursor; readings are
                    // never searched for further on.
                    if (!(currentResultsIndex < results.Count && results[currentResultsIndex].Fiber == fiber.Name))
                    {
                        if (!foundResults)
                        {
                            // The first lit fiber has no reading, so the cable is NoResults and
                            // the cursor is left unchanged.
                            return new CableResultsState<Cable>(cable, EResultsState.NoResults, EPassFailState.None);
                        }
                        
                        if (isFastFail && passFailState == EPassFailState.Fail)
                        {
                            // The DUT has already failed, and fast fail mode is on.
                            // We cannot be sure that we would have had results if there were a pass, so just continue.
                            continue;
                        }

                        // Returning here leaves the cursor on the unmatched reading, so the next
                        // cable starts from it.
                        return new CableResultsState<Cable>(cable, EResultsState.PartialResults, passFailState);
                    }

                    foundResults = true;

                    while (currentResultsIndex < results.Count &&
                           results[currentResultsIndex].Fiber == fiber.Name)
                    {
                        var measurement = results[currentResultsIndex];

                        if (!measurement.Passed || !measurement.AdvancedSpecificationsPassed)
                        {
                            passFailState = EPassFailState.Fail;
                        }

                        currentResultsIndex++;
                    }
                }
            }
            
            // Reached when every lit fiber had readings or the fast-fail skip covered the rest. A
            // cable with only dark fibers ends here as FullResults with Pass.
            return new CableResultsState<Cable>(cable, EResultsState.FullResults, passFailState);
        }
        
        /// <summary>
        /// The cables come from the caller, and the block search looks only for Type Polarity, not
        /// PolarityAndILRL. Without matching results, each supplied cable is NoResults when a
        /// Polarity block exists, and the list is empty otherwise.
        /// </summary>
        internal ResultsStateWithDetails<PolarityCable> DeterminePolarityResultsStateForTestBlock(CombinedDUTResults dutResults, TestBlock testBlock, IReadOnlyList<PolarityCable> polarityCables)
        {
            var cableResults = new List<CableResultsState<PolarityCable>>();
            
            var testBlocks = GetTestBlocks(testBlock);
            
            var foundTestBlock = testBlocks.FirstOrDefault(testBlockToCheck => testBlockToCheck.Type == ETestBlockType.Polarity);
            
            if (!HasResultsForTestBlock(dutResults?.PolarityResults?.TestInformation, testBlocks))
            {
                return foundTestBlock == null ? new ResultsStateWithDetails<PolarityCable>(new List<CableResultsState<PolarityCable>>()) : new ResultsStateWithDetails<PolarityCable>(polarityCables.Select(cable => new CableResultsState<PolarityCable>(cable, EResultsState.NoResults, EPassFailState.None)).ToList());;
            }

            foreach (var polarityCable in polarityCables)
            {
                var cableResultsState = DeterminePolarityCableResultsState(polarityCable, dutResults);
                cableResults.Add(cableResultsState);
            }
            
            return new ResultsStateWithDetails<PolarityCable>(cableResults);
        }

        /// <summary>
        /// Finds where the cable starts in the detected mapping by looking up the value Offset + 1
        /// in PolarityFibers. It then compares NumberOfFibers detected entries from that point with
        /// expected entries from Offset. Example: Offset 4 and PolarityFibers [5, 6, 7, 8] give a
        /// detected start of 0, compared against expected positions 4 onward. With no
        /// PolarityFibers the offset is used for both lists.
        /// </summary>
        CableResultsState<PolarityCable> DeterminePolarityCableResultsState(PolarityCable polarityCable, CombinedDUTResults dutResults)
        {
            var offset = polarityCable.Offset;
            int detectedOffset;

            detectedOffset = dutResults.PolarityResults.PolarityFibers?.IndexOf(polarityCable.Offset + 1) ?? offset;

            // An IndexOf result of -1 means the value Offset + 1 was not detected, so the cable
            // falls through to NoResults.
            if (detectedOffset != -1)
            {
                for (var i = 0; i < polarityCable.NumberOfFibers; ++i)
                {
                    // DetectedMapping must reach index detectedOffset + NumberOfFibers - 1, and
                    // ExpectedMapping must reach index Offset + NumberOfFibers - 1. The first
                    // mismatch ends the check with Fail.
                    if (dutResults.PolarityResults.DetectedMapping[detectedOffset + i] !=
                        dutResults.PolarityResults.ExpectedMapping[offset + i])
                    {
                        return new CableResultsState<PolarityCable>(polarityCable, EResultsState.FullResults, EPassFailState.Fail);
                    }
                }

                return new CableResultsState<PolarityCable>(polarityCable, EResultsState.FullResults, EPassFailState.Pass);
            }

            return new CableResultsState<PolarityCable>(polarityCable, EResultsState.NoResults, EPassFailState.None);
        }
        
        /// <summary>
        /// True when ILRL or polarity records share a block name with one of the blocks but carry a
        /// different plan UUID. The block type is not considered here.
        /// </summary>
        bool HasResultsForDifferentTestPlan(CombinedDUTResults dutResults, IReadOnlyList<TestBlock> testBlocks)
        {
            return (dutResults?.ILRLResults?.TestInformation?.Any(previousTestInformation => testBlocks.Any(testBlockToCheck => previousTestInformation.TestPlanUUID != testBlockToCheck.ParentTestPlan.UUID && previousTestInformation.TestBlockName == testBlockToCheck.Name)) ?? false) || (dutResults?.PolarityResults?.TestInformation?.Any(previousTestInformation => testBlocks.Any(testBlockToCheck => previousTestInformation.TestPlanUUID != testBlockToCheck.ParentTestPlan.UUID && previousTestInformation.TestBlockName == testBlockToCheck.Name)) ?? false);
        }
    }
}
