/*
 * Turns the server's combined results back into runner results for a test block by walking the
 * block's expected structure rather than the server data. For each fiber, wavelength and
 * measurement type in the first procedure it finds the matching server measurement with
 * FindServerResultOrDefault, checks it against the pass/fail specification, and then sets the
 * advanced specification outcome from the server's pass/fail map, copying those entries into the
 * output. Expected measurements the server did not return produce no result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.Hardware.Devices.General;
using TestElements = Cybevel.TestPlanAutomation.TestPlans.TestElements;

namespace Cybevel.TestPlanAutomation.Converters;

class ServerResultsToRunnerResultsConverter
{
    /// <summary>
    /// Supplied by the caller for the per-measurement pass/fail check; the expression text
    /// converter is created here.
    /// </summary>
    private readonly PassFailSpecificationEvaluator passFailSpecificationEvaluator;
    private readonly ResultToExpressionTextConverter resultToExpressionTextConverter;

    public ServerResultsToRunnerResultsConverter(PassFailSpecificationEvaluator passFailSpecificationEvaluator)
    {
        this.passFailSpecificationEvaluator = passFailSpecificationEvaluator;
        resultToExpressionTextConverter = new ResultToExpressionTextConverter();
    }

    public InternalRunnerServerRLMResults ConvertResults(CombinedILRLResults serverResults, TestBlock testBlock)
    {
        InternalRunnerServerRLMResults internalResults = new InternalRunnerServerRLMResults();

        List<string> advancedSpecificationResultNames = serverResults.PassFailResults.Keys.ToList();

        // Only Procedures[0] is read, both for the cable and fiber structure and for the
        // wavelength table.
        foreach (TestElements.Structured.Fiber fiber in testBlock.Specification.Procedures[0].TestStructure.SelectMany(cable => cable.Fibers))
        {
            // Server pass/fail keys are advanced specification expressions; intersecting them with
            // this fiber's own expressions keeps another fiber's entries from being applied here.
            List<string> fiberAdvancedSpecificationResultNames = advancedSpecificationResultNames.Intersect(fiber.AdvancedSpecifications.Select(advancedSpecification => advancedSpecification.Expression)).ToList();

            foreach (int wavelengthIndex in fiber.Wavelengths)
            {
                // fiber.Wavelengths holds indices into the procedure's wavelength list; for
                // example, index 1 with a list of 1310 and 1550 gives 1550.
                int wavelength = testBlock.Specification.Procedures[0].Wavelengths[wavelengthIndex];
                foreach (EMeasurementType measurementType in fiber.Measurements)
                {
                    Measurement serverResult = FindServerResultOrDefault(serverResults, fiber, wavelength, measurementType);
                    if (serverResult != null)
                    {
                        // -1000 is turned back into NaN before evaluation, matching the value
                        // ResultsToServerResultsConverter writes for NaN; this changes the server
                        // object in place.
                        if (serverResult.Value == -1000) serverResult.Value = Double.NaN;

                        bool passedMeasurementTypeSpecification = passFailSpecificationEvaluator.Evaluate(fiber, measurementType, serverResult.Value);

                        // The result starts with advanced specifications marked as passed and is
                        // corrected below once the matching expressions are checked.
                        TestReadingResult result = new TestReadingResult(fiber.Name, EMeasurementMode.Measurement, measurementType, wavelength, ReadingValue.FromDouble(serverResult.Value), passedMeasurementTypeSpecification, advancedSpecificationsPassed: true);

                        // neverFlip is true, so the text keeps the measurement type as it is, e.g.
                        // "{F1:1310:rla}"; any advanced expression containing that text counts as
                        // involving this measurement.
                        string measurementExpressionText = resultToExpressionTextConverter.Convert(result, true);
                        bool passedAdvancedSpecification = true;

                        foreach (string fiberAdvancedSpecification in fiberAdvancedSpecificationResultNames.Where(fiberAdvancedSpecification => fiberAdvancedSpecification.Contains(measurementExpressionText)))
                        {
                            // Each matching expression's outcome is copied to the output; an
                            // expression shared by several measurements writes the same key again
                            // with the same value.
                            internalResults.AdvancedSpecificationResults[fiberAdvancedSpecification] = serverResults.PassFailResults[fiberAdvancedSpecification];

                            // A single failing expression marks this result's advanced
                            // specification as failed.
                            if (!serverResults.PassFailResults[fiberAdvancedSpecification]) passedAdvancedSpecification = false;
                        }

                        result.SetAdvancedSpecificationPassed(passedAdvancedSpecification);

                        internalResults.Results.Add(result);
                    }
                }
            }
        }

        return internalResults;
    }

    /// <summary>
    /// Finds the server measurement for the given fiber, wavelength and measurement type. Dual-ended fibers are looked up
    /// under their fiber number with an "a" or "b" suffix; the first matching result is returned.
    /// </summary>
    private Measurement FindServerResultOrDefault(CombinedILRLResults serverResults, TestElements.Structured.Fiber fiber, int wavelength, EMeasurementType measurementType)
    {
        string targetFiberName;

        EResultMeasurementType targetResultMeasurementType;

        // For a dual-ended fiber with FiberNumber 3, IL looks for ILtotal under "3a" and RLb looks
        // for RL under "3b", while RL always uses the fiber's own name; single-ended fibers use
        // their name for every type.
        switch (measurementType)
        {
            case EMeasurementType.IL:
                if (fiber.EndType == TestElements.Structured.EEndType.Dual)
                {
                    targetFiberName = string.Format("{0}a", fiber.FiberNumber);
                    targetResultMeasurementType = EResultMeasurementType.ILtotal;
                }
                else
                {
                    targetFiberName = fiber.Name;
                    targetResultMeasurementType = EResultMeasurementType.IL;
                }
                break;

            case EMeasurementType.RL:
                targetFiberName = fiber.Name;
                targetResultMeasurementType = EResultMeasurementType.RL;
                break;

            case EMeasurementType.RLa:
                targetFiberName = fiber.EndType == TestElements.Structured.EEndType.Dual ? string.Format("{0}a", fiber.FiberNumber) : fiber.Name;
                targetResultMeasurementType = EResultMeasurementType.RL;
                break;

            case EMeasurementType.RLb:
                targetFiberName = fiber.EndType == TestElements.Structured.EEndType.Dual ? string.Format("{0}b", fiber.FiberNumber) : fiber.Name;
                targetResultMeasurementType = EResultMeasurementType.RL;
                break;

            case EMeasurementType.RLtotal:
                targetResultMeasurementType = EResultMeasurementType.RLtotal;
                targetFiberName = fiber.EndType == TestElements.Structured.EEndType.Dual ? string.Format("{0}a", fiber.FiberNumber) : fiber.Name;
                break;

            case EMeasurementType.Length:
                targetResultMeasurementType = EResultMeasurementType.Length;
                targetFiberName = fiber.EndType == TestElements.Structured.EEndType.Dual ? string.Format("{0}a", fiber.FiberNumber) : fiber.Name;
                break;

            // Unlisted types throw, which aborts the whole ConvertResults call.
            default: throw new NotImplementedException("Unimplemented measurement type.");
        }

        // The lookup narrows by fiber, then wavelength, then type, and returns null at the first
        // level with no match instead of throwing.
        FiberMeasurements fiberMeasurements = serverResults.FiberMeasurements.FirstOrDefault(fiberMeasurements => fiberMeasurements.Fiber == targetFiberName);

        if (fiberMeasurements == null) return null;

        FiberMeasurementsForWavelength measurements = fiberMeasurements.MeasurementsByWavelength.FirstOrDefault(wavelengthMeasurements => wavelengthMeasurements.Wavelength == wavelength);

        if (measurements == null) return null;

        return measurements.Measurements.FirstOrDefault(measurement => measurement.Type == targetResultMeasurementType);
    }
}
