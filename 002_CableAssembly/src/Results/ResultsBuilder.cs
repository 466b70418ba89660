namespace CableAssembly.Results;

using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.Helpers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

using System.Collections.Generic;
using System.Linq;

class ResultsBuilder
{
    /// <summary>
    /// Builds the test result entries used to display the results in the UI
    /// </summary>
    /// <param name="testBlock">The test block that will hold the measurements</param>
    /// <returns>An enumerable of TestResultEntry objects</returns>
    public List<FiberResultsEntry> BuildMeasurementResultsEntries(TestBlock testBlock)
    {
        EResolution ilResolution = testBlock.ParentTestPlan.WizardData.Equipment.ILResolution;
        
        if (testBlock.Type != ETestBlockType.ILRL && testBlock.Type != ETestBlockType.PolarityAndILRL)
        {
            throw new System.ArgumentException("Test block is not a measurement test block.");
        }

        // All fibers share one entry layout built from test-block-wide flags, so every row has the
        // same columns.
        List<Cable> cables = testBlock.Specification.Procedures[0].TestStructure;

        //this is the list of all wavelengths, just use the app to get the number of indexes to use for generating the entries
        var wavelengths = cables
            .SelectMany(cable => cable.Fibers)
            .Where(fiber => !fiber.IsDarkFiber)
            .First()
            .Wavelengths
            .Select((wavelengthIndex) => WavelengthHelper.GetWavelengthByIndex(testBlock, wavelengthIndex));

        var testBlockContainsIL = cables.Any(cable => cable.Fibers.Any(fiber => MeasurementHelper.MeasurementsContainIL(fiber.Measurements)));
        
        // The RL-side measurement list comes from the first fiber that has RL, and is then reused
        // for every fiber.
        var fiberWithRlMeasurements = cables
            .SelectMany(cable => cable.Fibers)
            .FirstOrDefault(fiber => MeasurementHelper.MeasurementsContainRL(fiber.Measurements));
        var testBlockContainsRL = fiberWithRlMeasurements != null;

        IEnumerable<EMeasurementType> rlMeasurements = null;
        if (testBlockContainsRL)
        {
            rlMeasurements =
                fiberWithRlMeasurements.Measurements.Except(new[] { EMeasurementType.IL });
        }
        
        // Entries are lazy Concat chains, and each new FiberResultsEntry receives one.
        return cables.SelectMany(cable => cable.Fibers.Select(
            fiber =>
            {
                //measurements are set in ascending order, so add IL first and RL after
                IEnumerable<TestResultEntry> entries = new List<TestResultEntry>();
                if (testBlockContainsIL)
                {
                    entries = entries.Concat(
                        wavelengths.Select(wavelength =>
                            new TestResultEntry(EMeasurementType.IL, ilResolution, wavelength)));
                }
                
                if (testBlockContainsRL)
                {
                    entries =
                        entries.Concat(rlMeasurements.SelectMany(rlMeasurement =>
                            wavelengths.Select(wavelength => new TestResultEntry(rlMeasurement, ilResolution,
                                wavelength))));
                    // Length rows appear only next to RL-side results and carry no wavelength.
                    if (testBlock.Specification.Procedures[0].ShowDUTLength)
                    {
                        entries = entries.Concat([new TestResultEntry(EMeasurementType.Length, ilResolution)]);
                    }
                }

                // Dark fibers still get rows; the flag is handed on to the entry.
                return new FiberResultsEntry(cable, fiber.Name, entries, fiber.IsDarkFiber);
            })
            .ToList()).ToList();
    }

    /// <summary>
    /// Builds the test result entries used to display the results in the UI
    /// </summary>
    /// <param name="testBlock">The test block that will hold the measurements</param>
    /// <returns>An enumerable of TestResultEntry objects</returns>
    public List<FiberResultsEntry> BuildReferenceResultsEntries(TestBlock testBlock)
    {
        List<Cable> cables = testBlock.Specification.Procedures[0].ReferenceStructure;
        var ilResolution = testBlock.ParentTestPlan.WizardData.Equipment.ILResolution;
        
        return cables.SelectMany(cable => cable.Fibers.Select(
            fiber =>
            {
                //measurements are set in ascending order, so add IL first and RL after
                IEnumerable<TestResultEntry> entries = new List<TestResultEntry>();
                if (MeasurementHelper.MeasurementsContainIL(fiber.Measurements))
                {
                    entries = entries.Concat(fiber.Wavelengths.Select(wavelength =>
                        new TestResultEntry(EMeasurementType.IL, ilResolution, Cybevel.TestPlanAutomation.Helpers.WavelengthHelper.GetWavelengthByIndex(testBlock, wavelength))));
                }

                if (MeasurementHelper.MeasurementsContainRL(fiber.Measurements))
                {
                    // One RL entry without a wavelength, whatever RL-side types the fiber lists.
                    entries = entries.Concat(new[] { new TestResultEntry(EMeasurementType.RL, ilResolution) });
                }

                // Reference fibers are never marked dark.
                return new FiberResultsEntry(cable, fiber.Name, entries, false);
            })
            .ToList()).ToList();
    }

    /// <summary>
    /// Builds the default map that is used to keep track of whether the results for a cable are shown fully or summarized
    /// </summary>
    /// <param name="testBlock">The test block that will generate the reading entries</param>
    /// <returns>A map of cable in this block to whether the cable is expanded</returns>
    public Dictionary<Cable, bool> BuildCableToShowAllFiberResultsMap(TestBlock testBlock)
    {
        Dictionary<Cable, bool> map = new Dictionary<Cable, bool>();

        foreach (Cable cable in testBlock.Specification.Procedures[0].TestStructure)
        {
            // Every cable starts expanded; a duplicate cable in the structure would make Add
            // throw.
            map.Add(cable, true);
        }

        return map;
    }

    /// <summary>
    /// Builds the default map that is used to keep track of the cable summarized pass/fail status
    /// </summary>
    /// <param name="testBlock">The test block that will generate the reading entries</param>
    /// <returns>A map of cable in this block to whether the cable passed/failed or not tested yet</returns>
    public Dictionary<Cable, bool?> BuildCableToPassFailMap(TestBlock testBlock)
    {
        Dictionary<Cable, bool?> map = new Dictionary<Cable, bool?>();

        foreach (Cable cable in testBlock.Specification.Procedures[0].TestStructure)
        {
            // Null marks a cable that has not been tested yet.
            map.Add(cable, null);
        }

        return map;
    }
}
