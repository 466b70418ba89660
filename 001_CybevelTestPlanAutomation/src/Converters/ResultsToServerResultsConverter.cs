/*
 * Reshapes a flat list of test reading results into nested dictionaries keyed by fiber name, then
 * wavelength as a string, then the short measurement type name. Fibers and wavelengths appear in
 * the order they first occur in the list, and readings that are not NaN pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace Cybevel.TestPlanAutomation.Converters;

internal class ResultsToServerResultsConverter
{
    private readonly MeasurementTypeToStringConverter measurementTypeToStringConverter;

    public ResultsToServerResultsConverter()
    {
        measurementTypeToStringConverter = new MeasurementTypeToStringConverter();
    }

    /// <summary>
    /// Converts the given list of results to a dictionary of dictionaries of dictionaries built as
    ///     Dictionary{serial, Dictionary{wavelength, Dictionary{meastype, reading}}}, replacing NaN readings with null or -1000.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="useNullReadingValues">whether NaN readings become null rather than -1000</param>
    public Dictionary<string, Dictionary<string, Dictionary<string, double?>>> ConvertResults(List<TestReadingResult> results, bool useNullReadingValues)
    {
        // An empty results list returns this dictionary empty rather than null.
        Dictionary<string, Dictionary<string, Dictionary<string, double?>>> TestData = [];

        foreach (IGrouping<string, TestReadingResult> fiberGroup in results.GroupBy(result => result.Fiber))
        {
            Dictionary<string, Dictionary<string, double?>> wavelengths = [];

            // Wavelengths are grouped as integers and turned into strings only for the key, so
            // 1310 becomes "1310".
            foreach (IGrouping<int, TestReadingResult> wavelengthGroup in fiberGroup.GroupBy(result => result.Wavelength))
            {
                Dictionary<string, double?> measurementTypeAndReadings = [];

                foreach (TestReadingResult result in wavelengthGroup)
                {
                    // Dictionary.Add throws ArgumentException if one fiber and wavelength holds
                    // two results of the same measurement type, so the input may hold at most one
                    // of each.
                    if (double.IsNaN(result.Reading.Value))

                        if (useNullReadingValues)

                            measurementTypeAndReadings.Add(measurementTypeToStringConverter.Convert(result.MeasurementType), null);

                        else

                            measurementTypeAndReadings.Add(measurementTypeToStringConverter.Convert(result.MeasurementType), -1000d);

                    else

                        measurementTypeAndReadings.Add(measurementTypeToStringConverter.Convert(result.MeasurementType), result.Reading.Value);
                }

                wavelengths.Add(wavelengthGroup.Key.ToString(), measurementTypeAndReadings);
            }

            TestData.Add(fiberGroup.Key, wavelengths);
        }

        return TestData;
    }
}
