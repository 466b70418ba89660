using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Derives from Freezable so Cable and the map can be bound from XAML as dependency properties,
    /// even though the converter sits outside the visual tree.
    /// </summary>
    internal class CableToShowAllFiberResultsConverter : Freezable, IValueConverter
    {
        /// <summary>
        /// Holds the current cable.
        /// </summary>
        public Cable Cable
        {
            // Reads through the dependency property, so the value follows its binding.
            get { return (Cable)GetValue(CableProperty); }
            set { SetValue(CableProperty, value); }
        }

        /// <summary>
        /// Holds the mapping of each cable to their "show all results" toggle.
        /// </summary>
        public Dictionary<Cable, bool> CableToShowAllTestResultsMap
        {
            // The map instance itself is shared, not copied, so writes made in ConvertBack reach
            // the owner's dictionary.
            get { return 
                    (Dictionary<Cable, bool>)GetValue(CableToShowAllTestResultsMapProperty); 
            }
            set { SetValue(CableToShowAllTestResultsMapProperty, value); }
        }

        /// <summary>
        /// The cable.
        /// </summary>
        public static readonly DependencyProperty CableProperty =
            DependencyProperty.Register("Cable", typeof(Cable), typeof(CableToShowAllFiberResultsConverter));

        /// <summary>
        /// The "Show All Results" map.
        /// </summary>
        public static readonly DependencyProperty CableToShowAllTestResultsMapProperty =
            DependencyProperty.Register("CableToShowAllTestResultsMap", typeof(Dictionary<Cable, bool>),
                typeof(CableToShowAllFiberResultsConverter));

        /// <summary>
        /// Converts the current cable to its "show all results" toggle value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The conversion target type.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input value is ignored. The answer comes from the bound properties only, and a
            // cable missing from the map throws KeyNotFoundException.
            return CableToShowAllTestResultsMap[Cable];
        }

        /// <summary>
        /// Converts the value from the toggle.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The conversion target type.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns></returns>
        public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writes the toggle state into the shared map, which updates it in place for every
            // reader.
            CableToShowAllTestResultsMap[Cable] = (bool)value;
            // Returns the same map instance rather than the bool value.
            return CableToShowAllTestResultsMap;
        }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        protected override Freezable CreateInstanceCore()
        {
            // Required by Freezable for cloning; the clone starts with no property values set.
            return new CableToShowAllFiberResultsConverter();
        }
    }
}
