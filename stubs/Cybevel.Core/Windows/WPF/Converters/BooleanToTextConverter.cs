// Stand-in for Cybevel.Core.WPF.Converters.BooleanToTextConverter of the maker's core library.
using System.Globalization;
using System.Windows.Data;

namespace Cybevel.Core.WPF.Converters
{
    /// <summary>
    /// true → <see cref="TrueText"/>, false → <see cref="FalseText"/>, no value → empty text.
    /// </summary>
    public class BooleanToTextConverter : IValueConverter
    {
        public string TrueText { get; set; } = string.Empty;

        public string FalseText { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value switch
            {
                true => TrueText,
                false => FalseText,
                _ => string.Empty,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
