using Cybevel.TestPlanAutomation.TestPlans;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter to convert from results display mode to boolean.
    /// </summary>
    internal class ResultsDisplayModeToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The booleam corresponding to the full results display mode.
        /// </summary>
        public bool FullResultsModeValue { get; set; }

        /// <summary>
        /// The boolean corresponding to the pass/fail display mode.
        /// </summary>
        public bool PassFailResultsModeValue { get; set; }

        /// <summary>
        /// Converts from results display mode to boolean.
        /// </summary>
        /// <param name="value">Results display mode.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The boolean for each mode comes from the properties set in XAML, so the same
            // converter can serve opposite bindings.
            EResultsDisplayMode mode = (EResultsDisplayMode)value;
            // Adding a new display mode needs a case here or conversion throws.
            return mode switch
            {
                EResultsDisplayMode.Full => FullResultsModeValue,
                EResultsDisplayMode.PassFailOnly => PassFailResultsModeValue,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotImplementedException();
        }
    }
}
