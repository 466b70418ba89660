/*
 * Prepares a deserialized TestPlan in place before it is run. ProcessTestPlan first adjusts every
 * top-level ILRL block: reference switches, IL tests the wizard did not ask for, and real-time
 * display mode. It may then wrap the polarity block and the side A ILRL block into one composite
 * block at the front of the list. After that it links every block, nested ones included, to the
 * plan, builds polarity cable structures and turns fibers the wizard marks as dark into
 * measurement-free fibers. Only the first procedure of each block is read or changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Exceptions;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.Helpers;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Parsing;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    internal class TestPlanProcessor
    {
        /// <summary>
        /// Created once and reused to get the IL name that advanced specifications are matched
        /// against.
        /// </summary>
        private readonly MeasurementTypeToStringConverter measurementTypeToStringConverter;

        public TestPlanProcessor()
        {
            this.measurementTypeToStringConverter = new MeasurementTypeToStringConverter();
        }

        public void ProcessTestPlan(TestPlan testPlan)
        {
            // These steps run before any grouping, while each ILRL block is still a top-level
            // entry that their Type filters can find.
            AddSecondSwitchToReferences(testPlan);
            RemoveUnspecifiedILTests(testPlan);
            AddILRLTestBlockRealTimeDisplayModes(testPlan);
            TestBlock polarityTestBlock = testPlan.TestBlocks.FirstOrDefault(testBlock => testBlock.Type == ETestBlockType.Polarity);
            // Only the first matching block of each kind is used; the side A block is picked by a
            // case-sensitive "End A" in its name.
            TestBlock sideATestBlock = testPlan.TestBlocks.FirstOrDefault(testBlock => testBlock.Type == ETestBlockType.ILRL && testBlock.Name.Contains("End A"));

            TestBlock compositeTestBlock = null;

            if (polarityTestBlock != null && sideATestBlock != null)
            {
                // Both assignments share the side A objects rather than copying them, so later
                // changes to cables in this structure show in both blocks.
                polarityTestBlock.Specification.Procedures[0].FiberToOpticalPathMap = sideATestBlock.Specification.Procedures[0].FiberToOpticalPathMap;
                polarityTestBlock.Specification.Procedures[0].TestStructure = sideATestBlock.Specification.Procedures[0].TestStructure;

                // When all six IL and RL flags are false, the side A block is dropped. The
                // polarity block keeps the structure and map it took above.
                if (testPlan.WizardData.Assembly.InsertionLossSideA || testPlan.WizardData.Assembly.InsertionLossSideB || testPlan.WizardData.Assembly.InsertionLossTotal || testPlan.WizardData.Assembly.ReturnLossSideA || testPlan.WizardData.Assembly.ReturnLossSideB || testPlan.WizardData.Assembly.ReturnLossTotal)
                {
                    // Any other sequence value leaves both blocks in place and compositeTestBlock
                    // null.
                    switch (testPlan.WizardData.Assembly.PolaritySequence)
                    {
                        case EPolaritySequence.BeforeILRL:
                            // The composite lists polarity first, then side A, and takes the place
                            // of both at the front of the list.
                            compositeTestBlock = new CompositeTestBlock(
                                new List<TestBlock>() { polarityTestBlock, sideATestBlock },
                                "Polarity then " + sideATestBlock.Name
                            );
                            testPlan.TestBlocks.Remove(polarityTestBlock);
                            testPlan.TestBlocks.Remove(sideATestBlock);
                            testPlan.TestBlocks.Insert(0, compositeTestBlock);
                            break;
                        case EPolaritySequence.WithILRL:
                            compositeTestBlock = new CompositeTestBlock(
                                new List<TestBlock>() { polarityTestBlock, sideATestBlock },
                                "Polarity and " + sideATestBlock.Name
                            );
                            // WithILRL differs only in the name and in marking all three blocks
                            // with TestPlanPolarityWithILRL.
                            polarityTestBlock.TestPlanPolarityWithILRL = true;
                            sideATestBlock.TestPlanPolarityWithILRL = true;
                            compositeTestBlock.TestPlanPolarityWithILRL = true;
                            testPlan.TestBlocks.Remove(polarityTestBlock);
                            testPlan.TestBlocks.Remove(sideATestBlock);
                            testPlan.TestBlocks.Insert(0, compositeTestBlock);
                            break;
                    }
                }
                else
                {
                    testPlan.TestBlocks.Remove(sideATestBlock);
                    // Clearing the local skips the dark-fiber step for this block, since it is no
                    // longer in the plan.
                    sideATestBlock = null;
                }
            }

            // This must come after grouping, so that the children of a new composite are reached.
            // It must come before the polarity and dark-fiber steps, which read
            // ParentTestPlan.WizardData.
            AddTestBlockParents(testPlan);

            if (compositeTestBlock != null)
            {
                // The composite and the polarity block each get structures built on their own
                // specification; the polarity block is handled whether or not it was grouped.
                AddPolarityStructures(compositeTestBlock);
            }

            if (polarityTestBlock != null)
            {
                AddPolarityStructures(polarityTestBlock);
            }

            // Dark fibers go into the composite when there is one, otherwise into the side A block
            // if it is still in the plan; with neither, no fiber is darkened.
            if (compositeTestBlock != null)
            {
                AddDarkFibers(compositeTestBlock);
            }
            else if (sideATestBlock != null)
            {
                AddDarkFibers(sideATestBlock);
            }
        }

        private void AddTestBlockParents(TestPlan testPlan)
        {
            foreach (var testBlock in testPlan.TestBlocks)
            {
                this.AddTestBlockParent(testPlan, testBlock);
            }
        }

        /// <summary>
        /// Recurses through composites, so blocks nested at any depth get the plan as parent.
        /// </summary>
        private void AddTestBlockParent(TestPlan testPlan, TestBlock testBlock)
        {
            testBlock.ParentTestPlan = testPlan;

            if (testBlock is CompositeTestBlock)
            {
                foreach (var childTestBlock in (testBlock as CompositeTestBlock).TestBlocks)
                {
                    this.AddTestBlockParent(testPlan, childTestBlock);
                }
            }
        }

        /// <summary>
        /// Sets each top-level ILRL block's real-time display mode: the wizard's choice when its
        /// first procedure has real-time measurements, otherwise Disabled. Null settings count as
        /// having none.
        /// </summary>
        private void AddILRLTestBlockRealTimeDisplayModes(TestPlan testPlan)
        {
            foreach (var ilrlTestBlock in testPlan.TestBlocks.Where(testBlock => testBlock.Type == ETestBlockType.ILRL))
            {
                bool testBlockHasRealTimeDisplayMeasurements = false;
                if(ilrlTestBlock.Specification.Procedures[0].RealTimeDisplaySettings != null)
                {
                    testBlockHasRealTimeDisplayMeasurements = ilrlTestBlock.Specification.Procedures[0].RealTimeDisplaySettings.Measurements.Count > 0;
                }
                
                ilrlTestBlock.RealTimeDisplayMode = testBlockHasRealTimeDisplayMeasurements ? testPlan.WizardData.RealTimeDisplayMode : ERealTimeDisplayMode.Disabled;
            }
        }

        /// <summary>
        /// For every fiber in an ILRL block's reference map, copies the switch-index-2 pair from
        /// that fiber's run path into its reference path. This happens only when the run path has
        /// such a pair and the reference path does not.
        /// </summary>
        private void AddSecondSwitchToReferences(TestPlan testPlan)
        {
            IEnumerable<TestBlock> rlmTestBlocks = testPlan.TestBlocks.Where(testBlock => testBlock.Type == ETestBlockType.ILRL);
            foreach (TestBlock referenceTestBlock in rlmTestBlocks)
            {
                Dictionary<string, FiberOpticalPath> fiberOpticalPathReferenceMap = referenceTestBlock.Specification.Procedures[0].FiberToOpticalPathReferenceMap;
                foreach (string fiberName in fiberOpticalPathReferenceMap.Keys)
                {
                    // The run path comes from the first ILRL block whose fiber map holds the name,
                    // which may be a different block. First throws InvalidOperationException when
                    // no block maps it.
                    FiberOpticalPath fiberOpticalPath = rlmTestBlocks.First(rlmTestBlock => rlmTestBlock.Specification.Procedures[0].FiberToOpticalPathMap.ContainsKey(fiberName)).Specification.Procedures[0].FiberToOpticalPathMap[fiberName];
                    FiberOpticalPath referenceFiberOpticalPath = fiberOpticalPathReferenceMap[fiberName];
                    // An existing index-2 entry is left alone, so repeated calls add no
                    // duplicates.
                    if (referenceFiberOpticalPath.Switches.Any(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 2))
                    {
                        continue;
                    }

                    SwitchAndChannelPair secondSwitchAndChannelPair = fiberOpticalPath.Switches.FirstOrDefault(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 2);
                    if (secondSwitchAndChannelPair != null)
                    {
                        referenceFiberOpticalPath.Switches.Add(secondSwitchAndChannelPair);
                    }
                }
            }
        }

        /// <summary>
        /// Builds two polarity layouts on the block's first procedure: one cable spanning the whole
        /// assembly, and one entry per wizard cable. Throws InvalidTestPlanException when the
        /// polarity mapping is empty.
        /// </summary>
        private void AddPolarityStructures(TestBlock polarityTestBlock)
        {
            if (polarityTestBlock.Specification.Procedures[0].PolarityMapping.Count == 0)
            {
                throw new InvalidTestPlanException("Test plan has a polarity test block but does not have a polarity mapping.");
            }

            // For example, 2 cables of 12 fibers give 24, so the default structure is a single
            // cable named 1-24 with both offsets 0.
            int numberOfFibersInAssembly = polarityTestBlock.ParentTestPlan.WizardData.CablesPerAssembly * polarityTestBlock.ParentTestPlan.WizardData.FibersPerCable;

            polarityTestBlock.Specification.Procedures[0].DefaultPolarityStructure = new List<PolarityCable>()
            {
                new PolarityCable(
                    name: $"1-{numberOfFibersInAssembly}", index: 1, numberOfFibers: numberOfFibersInAssembly,
                    offset: 0, mappingOffset: 0
                )
            };

            polarityTestBlock.Specification.Procedures[0].MultiCablePolarityStructure = new List<PolarityCable>();

            // Each cable's offset is its first fiber's zero-based position: with 12 fibers per
            // cable, cable 2 has offset 12 and name 13-24.
            for (int i = 0; i < polarityTestBlock.ParentTestPlan.WizardData.CablesPerAssembly; i++)
            {
                int offset = i * polarityTestBlock.ParentTestPlan.WizardData.FibersPerCable;

                int lowestChannelNumber;
                // The first cable's mapping offset is 0; each later one takes the largest mapping
                // value within the previous cable's slice of PolarityMapping.
                if (i == 0)
                {
                    lowestChannelNumber = 0;
                }
                else
                {
                    PolarityCable previousPolarityCable = polarityTestBlock.Specification.Procedures[0].MultiCablePolarityStructure[i - 1];
                    // Take 4 fibers per cable and the mapping 3,2,1,0,7,6,5,4, with the previous
                    // cable at offset 0 holding 4 fibers. The slice is then 3,2,1,0, so cable 2
                    // gets mapping offset 3. If the slice is empty, Max throws
                    // InvalidOperationException.
                    lowestChannelNumber = polarityTestBlock.Specification.Procedures[0].PolarityMapping
                        .Skip(previousPolarityCable.Offset)
                        .Take(previousPolarityCable.NumberOfFibers)
                        .Max();
                }

                polarityTestBlock.Specification.Procedures[0].MultiCablePolarityStructure.Add(
                    new PolarityCable(
                        name: $"{offset + 1}-{offset + polarityTestBlock.ParentTestPlan.WizardData.FibersPerCable}", index: i + 1, numberOfFibers: polarityTestBlock.ParentTestPlan.WizardData.FibersPerCable,
                        offset: offset, mappingOffset: lowestChannelNumber 
                    )
                );
            }
        }

        /// <summary>
        /// Replaces each fiber whose number the wizard lists as dark with a fiber that keeps only
        /// its name and prompt. The new fiber has no measurements, so it is marked dark.
        /// </summary>
        private void AddDarkFibers(TestBlock ilrlTestBlock)
        {
            foreach (Cable cable in ilrlTestBlock.Specification.Procedures[0].TestStructure)
            {
                for (int fiberIndex = 0; fiberIndex < cable.Fibers.Count; fiberIndex++)
                {
                    // DarkFibers holds zero-based numbers: fiber 5 is dark when the list contains
                    // 4. A missing Polarity or DarkFibers list means no fiber is dark.
                    bool fiberIsDark = ilrlTestBlock.ParentTestPlan.WizardData.Assembly.Polarity?.DarkFibers?.Contains(cable.Fibers[fiberIndex].FiberNumber - 1) ?? false;
                    if (fiberIsDark)
                    {
                        // Fiber has no public setters, so the entry is replaced by index in the
                        // cable's own list.
                        cable.Fibers[fiberIndex] = new Fiber(
                            cable.Fibers[fiberIndex].Name,
                            new List<EMeasurementType>(),
                            new List<int>(),
                            new Dictionary<EMeasurementType, double>(),
                            cable.Fibers[fiberIndex].Prompt,
                            null
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds fibers in every top-level ILRL block without IL. This covers fibers with no IL
        /// measurement at all, and fibers of end type A or B whose side the wizard left unchecked.
        /// Fibers of any other end type keep their IL tests.
        /// </summary>
        private void RemoveUnspecifiedILTests(TestPlan testPlan)
        {
            bool sideAILTestsSpecified = testPlan.WizardData.Assembly.InsertionLossSideA;
            bool sideBILTestsSpecified = testPlan.WizardData.Assembly.InsertionLossSideB;

            IEnumerable<TestBlock> ilrlTestBlocks = testPlan.TestBlocks.Where(testBlock => testBlock.Type == ETestBlockType.ILRL);
            foreach (TestBlock ilrlTestBlock in ilrlTestBlocks)
            {
                foreach (Cable cable in ilrlTestBlock.Specification.Procedures[0].TestStructure)
                {
                    for (int fiberIndex = 0; fiberIndex < cable.Fibers.Count; fiberIndex++)
                    {
                        Fiber fiber = cable.Fibers[fiberIndex];
                        bool shouldRemoveILTests;

                        // A fiber without an IL measurement is still rebuilt, which drops any
                        // advanced specification that mentions IL.
                        if(!MeasurementHelper.MeasurementsContainIL(fiber.Measurements))
                        {
                            shouldRemoveILTests = true;
                        }
                        else
                        {
                            switch (fiber.EndType)
                            {
                                case EEndType.A:
                                    shouldRemoveILTests = !sideAILTestsSpecified;
                                    break;
                                case EEndType.B:
                                    shouldRemoveILTests = !sideBILTestsSpecified;
                                    break;
                                default:
                                    shouldRemoveILTests = false;
                                    break;
                            }
                        }

                        if (shouldRemoveILTests)
                        {
                            // Specifications are matched by substring, so any expression whose
                            // text contains the converted IL name is dropped.
                            List<EMeasurementType> nonILMeasurements = fiber.Measurements.Where(measurement => measurement != EMeasurementType.IL).ToList();
                            List<PassFailExpression> nonILSpecifications = fiber.AdvancedSpecifications.Where(
                                expression => !expression.Expression.Contains(this.measurementTypeToStringConverter.Convert(EMeasurementType.IL))
                                ).ToList();

                            // Wavelengths and evaluations are passed through unchanged, so an IL
                            // evaluation entry remains. A fiber whose only measurement was IL
                            // comes back with none and so is marked dark.
                            cable.Fibers[fiberIndex] = new Fiber(
                                fiber.Name,
                                nonILMeasurements,
                                fiber.Wavelengths,
                                fiber.Evaluations,
                                fiber.Prompt,
                                nonILSpecifications
                            );
                        }
                    }
                }
            }
        }
    }
}
