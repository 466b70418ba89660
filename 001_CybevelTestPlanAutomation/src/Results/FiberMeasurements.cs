/*
 * Holds one fiber's label and its measurements grouped by wavelength, under the JSON keys fiber
 * and measurements.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class FiberMeasurements
    {
        [JsonPropertyName("fiber")]
        public string Fiber { get; set; }

        [JsonPropertyName("measurements")]
        public IReadOnlyList<FiberMeasurementsForWavelength> MeasurementsByWavelength { get; set; }
    }
}
