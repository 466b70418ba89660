using CableAssembly.Adapters;
using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter for converting <see cref="FilterEventArgs"/> to <see cref="FilterAdapter"/>.
    /// </summary>
    internal class FilterEventArgsConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified event arguments.
        /// </summary>
        /// <param name="value">The event arguments.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Wraps the event arguments so handlers work with FilterAdapter instead of the WPF
            // type; a value of any other type throws on the cast.
            return new FilterAdapter((FilterEventArgs)value);
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Not Implemented.</param>
        /// <param name="targetType">Not Implemented.</param>
        /// <param name="parameter">Not Implemented.</param>
        /// <param name="culture">Not Implemented.</param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotImplementedException();
        }
    }
}
