/*
 * Builds the text form of a reading result, "{fiber:wavelength:type}", which is searched for
 * inside advanced specification expressions.
 */
using Cybevel.TestPlanAutomation.Helpers;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace Cybevel.TestPlanAutomation.Converters
{
    class ResultToExpressionTextConverter
    {
        private readonly MeasurementTypeToStringConverter measurementTypeToStringConverter;

        public ResultToExpressionTextConverter()
        {
            measurementTypeToStringConverter = new MeasurementTypeToStringConverter();
        }
      
        public string Convert(IReadingResult result, bool neverFlip)
        {
            // When ResultHelper.IsEndBOnlyResult is true and neverFlip is false, RLa and RLb swap;
            // for example, fiber "F1" at 1310 with RLa becomes "{F1:1310:rlb}". Other measurement
            // types are never swapped.
            bool shouldInvertReadings = ResultHelper.IsEndBOnlyResult(result) && !neverFlip;

            if (shouldInvertReadings)
            {
                if (result.MeasurementType == EMeasurementType.RLa) return "{" + result.Fiber + ":" + result.Wavelength.ToString() + ":" + measurementTypeToStringConverter.Convert(EMeasurementType.RLb) + "}";

                else if (result.MeasurementType == EMeasurementType.RLb) return "{" + result.Fiber + ":" + result.Wavelength.ToString() + ":" + measurementTypeToStringConverter.Convert(EMeasurementType.RLa) + "}";
            }

            return "{" + result.Fiber + ":" + result.Wavelength.ToString() + ":" + measurementTypeToStringConverter.Convert(result.MeasurementType) + "}";
        }
    }
}
