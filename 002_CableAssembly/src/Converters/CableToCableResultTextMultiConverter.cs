using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace CableAssembly.Converters
{
    /// <summary>
    /// Converter to get the table cable result text.
    /// </summary>
    /// <remarks>
    /// Expects two values in 'Values':
    /// <list type="number">
    /// <item>Dictionary of Cable test plan result.</item>
    /// <item>Current cable cable.</item>
    /// </list>
    /// </remarks>
    internal class CableToCableResultTextMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// The text to show if the test passed.
        /// </summary>
        public string PassedText { get; set; }

        /// <summary>
        /// The text to show if the test failed.
        /// </summary>
        public string FailedText { get; set; }

        /// <summary>
        /// Converts the cable to the text for the table display.
        /// </summary>

        /// <param name="values">The values to convert.</param>
        /// <param name="targetType">The targeted type.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The culture information.</param>
        /// <returns>The converted object.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Same binding order as the brush converter: map first, then cable.
            Dictionary<Cable, bool?> cableToCableResult = (Dictionary<Cable, bool?>)values[0];
            Cable cable = (Cable)values[1];

            // A cable with no entry in the map shows an empty cell instead of throwing.
            if (!cableToCableResult.ContainsKey(cable))
            {
                return string.Empty;
            }

            bool? result = cableToCableResult[cable];

            // A null result also shows an empty cell, so only a definite verdict shows text.
            return result switch
            {
                true => PassedText,
                false => FailedText,
                _ => string.Empty,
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
