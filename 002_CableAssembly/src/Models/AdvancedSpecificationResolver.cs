/*
 * Decides whether a test block's advanced specifications can be evaluated. It runs each pass/fail
 * expression against simulated, randomly generated readings and records which expressions throw.
 * For each fiber of each cable in the first procedure's test structure, BuildFiberResults makes
 * one set of readings, and every expression on that fiber is evaluated against it. The reading
 * values are never judged; only whether evaluation succeeds matters. The failing expression
 * strings go into a details object whose flag is true only when none failed, and
 * CanEvaluateTestBlockAdvancedSpecifications returns just that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Helpers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Results.Expressions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace CableAssembly.Models
{
    internal class AdvancedSpecificationResolver
    {
        private readonly PassFailExpressionEvaluator passFailExpressionEvaluator;
        private readonly Random randomNumberGenerator;

        public AdvancedSpecificationResolver()
        {
            this.passFailExpressionEvaluator = new PassFailExpressionEvaluator();
            this.randomNumberGenerator = new Random();
        }

        public CanEvaluateTestBlockAdvancedSpecificationsDetails DetailedCanEvaluateTestBlockAdvancedSpecifications(TestBlock testBlock)
        {
            // Inspection blocks skip the check and are reported as runnable with an empty list.
            var isExistingInspectionTestBlock = testBlock.Type == ETestBlockType.Inspection;
            if (isExistingInspectionTestBlock)
            {
                return new CanEvaluateTestBlockAdvancedSpecificationsDetails(stationCanRunTestBlock: true, advancedSpecificationsThatCannotBeEvaluated: new List<string>());
            }

            //All Advanced Specifications that cannot be passed to the Evaluator
            var advancedSpecificationsThatCannotBeEvaluated = testBlock.Specification.Procedures[0].TestStructure
                .SelectMany(cable => cable.Fibers)
                .AsParallel()
                .SelectMany(fiber =>
               {
                   // The query is deferred and runs in parallel over fibers, so nothing is
                   // evaluated until it is enumerated, and the expressions come back in no fixed
                   // order. Each fiber's readings are built once and shared by all of that fiber's
                   // expressions.
                   var fiberResults = this.BuildFiberResults(testBlock, fiber);

                   return fiber.AdvancedSpecifications.ToAsyncEnumerable()
                       .WhereAwait(async passFailExpression =>
                       {
                           //Can the evaluator evaluate this expression?
                           try
                           {
                               // The evaluation result is discarded; only whether the call throws
                               // matters.
                               await this.passFailExpressionEvaluator.EvaluateAsync(fiberResults, passFailExpression);
                           }
                           catch (Exception)
                           {
                               // An exception of any type marks the expression as one that cannot
                               // be evaluated.
                               return true;
                           }

                           return false;
                       })
                       .Select(passFailExpression => passFailExpression.Expression)
                       .ToEnumerable();
               });

            // Any() runs the deferred query once, and the details constructor's ToList runs it
            // again with fresh readings. For example, if one expression on one fiber throws, the
            // flag is false and the list holds that one expression.
            return new CanEvaluateTestBlockAdvancedSpecificationsDetails(
                !advancedSpecificationsThatCannotBeEvaluated.Any(),
                advancedSpecificationsThatCannotBeEvaluated
            );
        }

        public bool CanEvaluateTestBlockAdvancedSpecifications(TestBlock testBlock) => this.DetailedCanEvaluateTestBlockAdvancedSpecifications(testBlock).CanEvaluateTestBlockAdvancedSpecifications;

        /// <summary>
        /// Builds one reading per wavelength index and measurement type, so a fiber with two
        /// wavelengths that measures IL and RLa yields four readings. Length adds nothing inside
        /// the loop; a single length reading may be appended after it.
        /// </summary>
        private List<IReadingResult> BuildFiberResults(TestBlock testBlock, Fiber fiber)
        {
            List<IReadingResult> returnValue = new List<IReadingResult>();

            foreach (var wavelengthIndex in fiber.Wavelengths)
            {
                foreach (var measurementType in fiber.Measurements)
                {
                    int wavelength = WavelengthHelper.GetWavelengthByIndex(testBlock, wavelengthIndex);

                    //This SharedSpecification is designating wavelength Index 0 (the shortest wavelength) to be the measured value in order to have multiple measurement types
                    if (measurementType == EMeasurementType.Length && wavelength != fiber.Wavelengths.First())
                    {
                        continue;
                    }

                    switch (measurementType)
                    {
                        case EMeasurementType.IL:
                            // IL readings fall in [0, 0.15).
                            returnValue.Add(new SimulatedReadingResult(fiber, measurementType, wavelength, this.randomNumberGenerator.NextDouble() * 0.15));
                            break;
                        case EMeasurementType.RLa:
                        case EMeasurementType.RLb:
                        case EMeasurementType.RLtotal:
                            // RL readings fall in [55, 75).
                            returnValue.Add(new SimulatedReadingResult(fiber, measurementType, wavelength, 55 + (this.randomNumberGenerator.NextDouble() * 20.0)));
                            break;
                        default:
                            break;
                    }
                }
            }

            // The null check stops a missing compensation settings object from being dereferenced.
            // Either condition adds exactly one length reading per fiber, however many wavelengths
            // the fiber has.
            if (testBlock.Specification.Procedures[0].ShowDUTLength || (testBlock.ParentTestPlan.WizardData.ILCompensationSettings != null && testBlock.ParentTestPlan.WizardData.ILCompensationSettings.UseUserInputLength))
            {
                returnValue.Add(new SimulatedReadingResult(fiber, EMeasurementType.Length, WavelengthHelper.GetWavelengthByIndex(testBlock, 0), 2.95 + (randomNumberGenerator.NextDouble() * 0.10))); // A simulated DUTLength that is between 2.95 and 3.05
            }

            return returnValue;
        }
    }
}
