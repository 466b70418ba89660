/*
 * Builds the rows for live readings from the test block's first procedure. BuildRealTimeEntries
 * groups readings by wavelength, with one entry per configured measurement and an optional length
 * entry. BuildPreTestFiberRealTimeEntry flattens the same settings into one unnamed fiber row of
 * readings tagged with wavelengths. Both take the IL resolution from the test plan's equipment,
 * which sets the number of decimals for IL readings.
 */
namespace CableAssembly.Results;

using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.Helpers;

using System.Collections.Generic;
using System.Linq;

using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

class RealTimeBuilder
{
    public List<RealTimeWavelengthEntry> BuildRealTimeEntries(TestBlock testBlock)
    {
        List<RealTimeWavelengthEntry> realTimeEntries = new List<RealTimeWavelengthEntry>();
        EResolution ilResolution = testBlock.ParentTestPlan.WizardData.Equipment.ILResolution;
        TestProcedure mainTestProcedure = testBlock.Specification.Procedures[0];
        // With no real-time settings, the result is an empty list rather than null.
        if (mainTestProcedure.RealTimeDisplaySettings is null)
        {
            return realTimeEntries;
        }

        // For example, wavelengths [1310, 1550] with measurements [IL, RLa] give two wavelength
        // entries. Each holds an IL entry and then an RLa entry, in the order of the settings.
        realTimeEntries = mainTestProcedure.RealTimeDisplaySettings.Wavelengths.Select(wavelength =>
            new RealTimeWavelengthEntry(
                wavelength,
                mainTestProcedure.RealTimeDisplaySettings.Measurements.Select(
                    measurement => new RealTimeMeasurementEntry(measurement, ilResolution)))).ToList();

        // Length is only added when an RL-side measurement is shown, and then once per
        // wavelength.
        if (mainTestProcedure.ShowDUTLength)
        {
            // Plain RL does not count here. Only RLa, RLb or RLtotal add the length entry.
            bool containsPowerBasedMeasurement =
                mainTestProcedure.RealTimeDisplaySettings.Measurements.Any(measurement =>
                    measurement == EMeasurementType.RLa || measurement == EMeasurementType.RLb ||
                    measurement == EMeasurementType.RLtotal);
            if (containsPowerBasedMeasurement)
            {
                foreach (RealTimeWavelengthEntry wavelengthEntry in realTimeEntries)
                {
                    // Length is appended after the configured measurements, so it comes last in
                    // every wavelength's list.
                    wavelengthEntry.MeasurementEntries.Add(
                        new RealTimeMeasurementEntry(EMeasurementType.Length, ilResolution));
                }
            }
        }

        return realTimeEntries;
    }

    public List<FiberReadingsEntry> BuildPreTestFiberRealTimeEntry(TestBlock testBlock)
    {
        EResolution ilResolution = testBlock.ParentTestPlan.WizardData.Equipment.ILResolution;
        // Unlike BuildRealTimeEntries, this method throws for blocks that are not ILRL or
        // PolarityAndILRL.
        if (testBlock.Type != ETestBlockType.ILRL && testBlock.Type != ETestBlockType.PolarityAndILRL)
        {
            throw new System.ArgumentException("Test block is not a measurement test block.");
        }

        // An empty test structure, or a first cable with no fibers, makes First throw
        // InvalidOperationException.
        Cable firstCable = testBlock.Specification.Procedures[0].TestStructure.First();
        Fiber firstFiber = firstCable.Fibers.First();

        IEnumerable<ReadingEntryWithWavelength> readings = new List<ReadingEntryWithWavelength>();
        if (MeasurementHelper.MeasurementsContainIL(
                testBlock.Specification.Procedures[0].RealTimeDisplaySettings.Measurements))
        {
            // IL readings come first, one for each real-time wavelength.
            readings = readings.Concat(
                testBlock.Specification.Procedures[0].RealTimeDisplaySettings.Wavelengths.Select(
                    wavelength => new ReadingEntryWithWavelength(EMeasurementType.IL, ilResolution, wavelength)));
        }

        if (MeasurementHelper.MeasurementsContainRL(
                testBlock.Specification.Procedures[0].RealTimeDisplaySettings.Measurements))
        {
            // Every measurement other than IL is treated as RL-side. Readings are grouped by
            // measurement and then by wavelength, for example RLa at 1310, RLa at 1550, then RLb
            // at 1310.
            var rlMeasurements = testBlock.Specification.Procedures[0].RealTimeDisplaySettings.Measurements.Except(
                [EMeasurementType.IL]);
            readings = readings.Concat(rlMeasurements.SelectMany(rlMeasurement =>
                testBlock.Specification.Procedures[0].RealTimeDisplaySettings.Wavelengths.Select(wavelength =>
                    new ReadingEntryWithWavelength(rlMeasurement, ilResolution, wavelength))));
            
            if (testBlock.Specification.Procedures[0].ShowDUTLength)
            {
                // Length is added once, with the default wavelength, and only when RL measurements
                // are present.
                readings = readings.Concat([new ReadingEntryWithWavelength(EMeasurementType.Length, ilResolution)]);
            }
        }

        return new List<FiberReadingsEntry>()
        {
            new FiberReadingsEntry(string.Empty, readings)
        };
    }
}
