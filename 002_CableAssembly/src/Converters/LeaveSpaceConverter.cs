using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter that calculates the available space for the footer by taking the window height and reducing it 
    /// by Space and taking away the current height of the header.
    /// </summary>
    /// <remarks>
    /// Expects two values in 'Values':
    /// <list type="number">
    /// <item>Window height.</item>
    /// <item>Header height.</item>
    /// </list>
    /// </remarks>
    internal class LeaveSpaceConverter : IMultiValueConverter
    {
        /// <summary>
        /// The amount of space to cut off from the desired height.
        /// </summary>
        public double Space { get; set; }

        /// <summary>
        /// Converts the window height and header height to the desired footer height.
        /// </summary>
        /// <param name="values">The window height and header height.</param>
        /// <param name="targetType">The conversion target type.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: window 800, Space 100, header 150 gives 550; with a header of 750 the
            // result would be -50, so it is clamped to 0.
            if (((double)values[0] - Space) - (double)values[1] < 0)
            {
                // Returned as a double to match the type of the normal result.
                return 0.0;
            }

            // Both values must be boxed doubles, or the casts throw.
            return ((double)values[0] - Space) - (double)values[1];
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="value">Does nothing.</param>
        /// <param name="targetTypes">Does nothing.</param>
        /// <param name="parameter">Does nothing.</param>
        /// <param name="culture">Does nothing.</param>
        /// <returns>Does nothing.</returns>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        [ExcludeFromCodeCoverage]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotImplementedException();
        }
    }
}
