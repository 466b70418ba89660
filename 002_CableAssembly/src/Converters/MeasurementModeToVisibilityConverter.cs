using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter for displaying measurement mode visibilty.
    /// </summary>
    internal class MeasurementModeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The mode that is visible.
        /// </summary>
        public EMeasurementMode VisibleMode { get; set; }

        /// <summary>
        /// Converts the measurement mode to whether the popup is visible.
        /// </summary>
        /// <param name="value">The measurement mode.</param>
        /// <param name="targetType">The conversion target type.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an EMeasurementMode throws on the cast.
            EMeasurementMode measurementMode = (EMeasurementMode)value;
            if(measurementMode == VisibleMode)
            {
                // Only the one configured mode is visible.
                return Visibility.Visible;
            }

            // Collapsed rather than Hidden, so the element takes up no layout space.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="value">Does nothing.</param>
        /// <param name="targetType">Does nothing.</param>
        /// <param name="parameter">Does nothing.</param>
        /// <param name="culture">Does nothing.</param>
        /// <returns>Does nothing.</returns>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotImplementedException();
        }
    }
}
