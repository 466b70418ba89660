using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using CableAssembly.Converters;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.UI
{
    /// <summary>
    /// Data Grid Builder Helper
    /// </summary>
    public class DataGridBuilderHelper
    {
        private readonly MeasurementTypeToColumnHeaderConverter measurementTypeToColumnHeaderConverter;

        public DataGridBuilderHelper()
        {
            measurementTypeToColumnHeaderConverter = new MeasurementTypeToColumnHeaderConverter();
        }

        /// <summary>
        /// Creates the measurement header.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <param name="allMeasurementTypes"></param>
        /// <returns></returns>
        public TextBlock CreateMeasurementHeader(EMeasurementType measurement,
            IEnumerable<EMeasurementType> allMeasurementTypes)
        {
            var headerTextBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = (double)Application.Current.Resources["tableFontSize"],
                TextAlignment = TextAlignment.Center
            };

            // Subscript suppression depends on every measurement shown, so all columns use the
            // same choice.
            var columnHeader = measurementTypeToColumnHeaderConverter.Convert(measurement, DetermineSuppressRLSubscripts(allMeasurementTypes));
            headerTextBlock.Inlines.Add(new Run(columnHeader.Header));

            var sub = new Run(columnHeader.Subscript)
            {
                BaselineAlignment = System.Windows.BaselineAlignment.Subscript
            };
            headerTextBlock.Inlines.Add(sub);
            // The space is always added, even when the suffix is empty.
            headerTextBlock.Inlines.Add(new Run(" " + columnHeader.Suffix));

            return headerTextBlock;
        }

        private bool DetermineSuppressRLSubscripts(IEnumerable<EMeasurementType> measurementTypes)
        {
            // A plain RL measurement does not have any A or B side.
            if (measurementTypes.Contains(EMeasurementType.RL))
                return false;

            // If both RLa and RLb are selected then the subscripts are kept.
            if (measurementTypes.Contains(EMeasurementType.RLa) && measurementTypes.Contains(EMeasurementType.RLb))
                return false;

            // For other cases, we don't need the subscripts in the header.
            return true;
        }
    }
}
