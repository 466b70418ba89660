/*
 * Holds display settings read from JSON, with "measurements" as strings and "wl" as wavelengths.
 * Each assignment to MeasurementsDisplayStrings rebuilds the typed Measurements list at once, so
 * the two stay in step while the strings are only replaced through that setter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    using System.Linq;

    public class DisplaySettings
    {
        private List<string> measurementsDisplayStrings;
        [JsonPropertyName("measurements")]
        public List<string> MeasurementsDisplayStrings { get => measurementsDisplayStrings;
            set
            {
                // Assigning null makes ConvertMeasurements throw ArgumentNullException from
                // Select.
                measurementsDisplayStrings = value;
                Measurements = ConvertMeasurements(measurementsDisplayStrings);
            }
        }

        /// <summary>
        /// The private setter has no JsonInclude, so this list is written under "none" but never
        /// read back from JSON.
        /// </summary>
        [JsonPropertyName("none")]
        public List<EMeasurementType> Measurements { get; private set; }

        [JsonPropertyName("wl")]
        public List<int> Wavelengths { get; set; }

        /// <summary>
        /// Any string containing "il" becomes IL before the switch, so "il" and "ilb" both map to
        /// IL. The other strings must match exactly, so "RLA" throws NotImplementedException.
        /// </summary>
        private List<EMeasurementType> ConvertMeasurements(IEnumerable<string> measurementStrings)
        {
            return measurementStrings.Select(measurementString =>
            {
                if (measurementString.Contains("il"))
                {
                    return EMeasurementType.IL;
                }
                switch (measurementString)
                {
                    case "rla":
                        return EMeasurementType.RLa;
                    case "rlb":
                        return EMeasurementType.RLb;
                    case "rltotal":
                        return EMeasurementType.RLtotal;
                    default:
                        throw new NotImplementedException("Display measurement has not been implemented.");
                }
            }).ToList();
        }
    }
}
