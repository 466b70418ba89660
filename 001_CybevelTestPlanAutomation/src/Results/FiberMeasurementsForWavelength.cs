/*
 * Pairs an integer wavelength with the Measurement list taken at it, under the JSON keys
 * wavelength and results.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class FiberMeasurementsForWavelength
    {
        [JsonPropertyName("wavelength")]
        public int Wavelength { get; set; }

        [JsonPropertyName("results")]
        public IReadOnlyList<Measurement> Measurements { get; set; }
    }
}
