/*
 * Translates measurement types to the lower-case short names used in expression text and in server
 * result dictionaries, and back again.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System;

namespace Cybevel.TestPlanAutomation.Converters
{
    public class MeasurementTypeToStringConverter
    {
        /// <summary>
        /// Each of the six types maps to a distinct name, so ConvertBack(Convert(x)) returns x for
        /// every supported type; any other value throws ArgumentException.
        /// </summary>
        public string Convert(EMeasurementType measurementType)
        {
            switch (measurementType)
            {
                case EMeasurementType.IL:
                    return "il";

                case EMeasurementType.RL:
                    return "rl";

                case EMeasurementType.RLa:
                    return "rla";

                case EMeasurementType.RLb:
                    return "rlb";

                case EMeasurementType.RLtotal:
                    return "rltotal";

                case EMeasurementType.Length:
                    return "length";

                default:
                    throw new ArgumentException("Unsupported measurement type.");
            }
        }

        public EMeasurementType ConvertBack(string resultType)
        {
            // Matching is case-sensitive, so "IL" or "RLa" throws here even though they differ
            // from the accepted names only in case.
            switch (resultType)
            {
                case "il":
                    return EMeasurementType.IL;

                case "rl":
                    return EMeasurementType.RL;

                case "rla":
                    return EMeasurementType.RLa;

                case "rlb":
                    return EMeasurementType.RLb;

                case "rltotal":
                    return EMeasurementType.RLtotal;

                case "length":
                    return EMeasurementType.Length;

                default:
                    throw new ArgumentException("Unsupported measurement type.");
            }
        }
    }
}
