using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter to get the table result background color for a cable in a test plan.
    /// </summary>
    /// <remarks>
    /// Expects two values in 'Values':
    /// <list type="number">
    /// <item>Dictionary of cable test plan result.</item>
    /// <item>Current cable.</item>
    /// </list>
    /// </remarks>
    internal class CableToCableResultBrushMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// The pass color.
        /// </summary>
        private Color passedColor;
        /// <summary>
        /// The fail color.
        /// </summary>
        private Color failedColor;

        /// <summary>
        /// The failed brush.
        /// </summary>
        private Brush? failedBrush;

        /// <summary>
        /// The passed brush.
        /// </summary>
        private Brush? passedBrush;

        /// <summary>
        /// The empty brush.
        /// </summary>
        private readonly Brush nullBrush;

        /// <summary>
        /// Creates a new instance of <see cref="CableToCableResultBrushMultiConverter"/>.
        /// </summary>
        public CableToCableResultBrushMultiConverter()
        {
            // Transparent brush used for cables that are missing from the map or have a null
            // result.
            nullBrush = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// The fail color.
        /// </summary>
        public Color FailedColor
        {
            get
            {
                return failedColor;
            }
            set
            {
                failedColor = value;
                // The brush is rebuilt whenever the colour is set, so the colour must be set
                // before Convert runs.
                failedBrush = new SolidColorBrush(failedColor);
            }
        }

        /// <summary>
        /// The pass color.
        /// </summary>
        public Color PassedColor
        {
            get
            {
                return passedColor;
            }
            set
            {
                passedColor = value;
                // Same as FailedColor: setting the colour is the only place the brush is created.
                passedBrush = new SolidColorBrush(passedColor);
            }
        }

        /// <summary>
        /// Converts the cable to the background brush for the table result.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        /// <param name="targetType">The targeted type.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The culture information.</param>
        /// <returns>The converted object.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The casts require the binding order to be map first, then cable; any other order or
            // type throws InvalidCastException.
            Dictionary<Cable, bool?> cableToCableResult = (Dictionary<Cable, bool?>)values[0];
            Cable cable = (Cable)values[1];

            // A cable that has not been tested yet gets no colour at all.
            if(!cableToCableResult.ContainsKey(cable))
            {
                return nullBrush;
            }

            bool? result = cableToCableResult[cable];

            // true selects the pass brush, false the fail brush, and null (no verdict) the
            // transparent brush.
            return result switch
            {
                true => passedBrush,
                false => failedBrush,
                _ => nullBrush,
            };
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
