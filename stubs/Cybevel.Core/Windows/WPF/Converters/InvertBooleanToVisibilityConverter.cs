// Stand-in for Cybevel.Core.WPF.Converters.InvertBooleanToVisibilityConverter of the maker's core library.
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cybevel.Core.WPF.Converters
{
    /// <summary>
    /// true → Collapsed, otherwise Visible; back: Visible → false, otherwise true.
    /// </summary>
    public class InvertBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not Visibility.Visible;
        }
    }
}
