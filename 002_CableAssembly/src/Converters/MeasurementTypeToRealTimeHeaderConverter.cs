using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter to take in a measurement type and output the corresponding header name for the real time table.
    /// </summary>
    internal class MeasurementTypeToRealTimeHeaderConverter
    {
        /// <summary>
        /// Converts a measurement type to a real time headername.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">When the measurement type is not supported</exception>
        public string Convert(EMeasurementType measurementType)
        {
            // Maps each type to the header key used by the real-time table; an unknown type throws
            // ArgumentException.
            return measurementType switch
            {
                EMeasurementType.IL => "IL",
                EMeasurementType.Length => "Length",
                EMeasurementType.RLa => "RLa",
                EMeasurementType.RLb => "RLb",
                EMeasurementType.RLtotal => "RLtotal",
                EMeasurementType.PolarityLength => "Length",
                _ => throw new ArgumentException("Unsupported measurement type."),
            };
        }
    }
}
