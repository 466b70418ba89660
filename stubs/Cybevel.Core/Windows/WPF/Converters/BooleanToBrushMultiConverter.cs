// Stand-in for Cybevel.Core.WPF.Converters.BooleanToBrushMultiConverter of the maker's core library.
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Cybevel.Core.WPF.Converters
{
    /// <summary>
    /// Colours a result from two flags, a primary and a secondary pass (e.g. specifications and advanced specifications):
    /// primary false gives the primary false brush, otherwise secondary false gives the secondary false brush, otherwise
    /// primary true gives the true brush. Each brush is the Brush property when set, else a brush of the Color property.
    /// While the primary flag has no value (not evaluated) the target keeps its own value.
    /// </summary>
    public class BooleanToBrushMultiConverter : IMultiValueConverter
    {
        public Color TrueColor { get; set; }

        public Color PrimaryFalseColor { get; set; }

        public Color SecondaryFalseColor { get; set; }

        public Brush? TrueBrush { get; set; }

        public Brush? PrimaryFalseBrush { get; set; }

        public Brush? SecondaryFalseBrush { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is not bool primary)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!primary)
            {
                return PrimaryFalseBrush ?? new SolidColorBrush(PrimaryFalseColor);
            }

            if (values.Length > 1 && values[1] is false)
            {
                return SecondaryFalseBrush ?? new SolidColorBrush(SecondaryFalseColor);
            }

            return TrueBrush ?? new SolidColorBrush(TrueColor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
