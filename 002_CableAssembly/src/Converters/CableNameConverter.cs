using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter for adding letters A/B to name in RealTimeListView for ends being tested with ER.
    /// </summary>
    internal class CableNameConverter : IValueConverter
    {
        /// <summary>
        /// Cable name formatter to format cable name based on cable name/id properties.
        /// </summary>
        private readonly CableNameFormatter cableNameFormatter;

        /// <summary>
        /// Creates a new instance of <see cref="CableNameConverter"/>.
        /// </summary>
        public CableNameConverter()
        {
            // A single formatter is created per converter and reused for every conversion.
            cableNameFormatter = new CableNameFormatter();
        }

        /// <summary>
        /// Converts cable name to a name with an A/B suffix.
        /// </summary>
        /// <param name="value">The cable name.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value makes the cast or the formatter throw; there is no
            // fallback.
            return cableNameFormatter.CapitalizeEnds((string)value);
        }

        /// <summary>
        /// Not implemented.
        /// </summary>        
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding on this converter would throw.
            throw new NotImplementedException();
        }
    }
}
