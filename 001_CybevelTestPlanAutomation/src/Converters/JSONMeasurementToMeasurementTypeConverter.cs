/*
 * Maps the short lower-case measurement keys used in JSON to measurement types. This is a plain
 * class, not a JsonConverter, so callers pass the key string to it themselves.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONMeasurementToMeasurementTypeConverter
    {
        public EMeasurementType Convert(string measurement)
        {
            switch (measurement)
            {
                case "il":
                    return EMeasurementType.IL;
                case "rl":
                    return EMeasurementType.RL;
                case "rla":
                    return EMeasurementType.RLa;
                case "rlb":
                    return EMeasurementType.RLb;
                case "rlt":
                    // "rlt" is the key for RLtotal. Unknown or upper-case keys throw
                    // ArgumentException.
                    return EMeasurementType.RLtotal;
                default:
                    throw new ArgumentException("Unsupported JSON measurement type.");
            }
        }
    }
}
