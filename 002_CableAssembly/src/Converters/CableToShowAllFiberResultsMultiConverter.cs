using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// A converter to map whether the given cable shows all test results or not.
    /// </summary>
    internal class CableToShowAllFiberResultsMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Mapping of cables to whether they show all results.
        /// </summary>
        private Dictionary<Cable, bool> cableToShowAllTestResultsMap;

        /// <summary>
        /// Current cable.
        /// </summary>
        private Cable cable;

        /// <summary>
        /// Converts the cable and fiber toggle map to the show all toggle.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        /// <param name="targetType">The conversion target type.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The map and cable are cached in fields so ConvertBack can write to the same entry;
            // an instance therefore keeps only the last pair it converted.
            cableToShowAllTestResultsMap = (Dictionary<Cable, bool>)values[0];
            cable = (Cable)values[1];

            if (!cableToShowAllTestResultsMap.ContainsKey(cable))
            {
                // Cables not in the map default to showing all results.
                return true;
            }

            // Example: an entry of false for a cable hides its extra results.
            return cableToShowAllTestResultsMap[cable];
        }

        /// <summary>
        /// Converts the boolean from the toggle.
        /// </summary>
        /// <param name="value">The values to convert.</param>
        /// <param name="targetTypes">The conversion target types.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public object?[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Writes to the cable from the most recent Convert call, so it depends on Convert
            // having run first.
            cableToShowAllTestResultsMap[cable] = (bool)value;
            // Returns the updated map as the single source value.
            return [cableToShowAllTestResultsMap];
        }
    }
}
