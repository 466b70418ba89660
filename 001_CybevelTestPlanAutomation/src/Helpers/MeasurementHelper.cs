/*
 * Static checks that tell whether a measurement list needs IL or RL readings, plus a selector that
 * takes one value out of an RLReading by measurement type.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Helpers
{
    public static class MeasurementHelper
    {
        /// <summary>
        /// An empty sequence gives false; a null sequence throws ArgumentNullException from LINQ.
        /// </summary>
        public static bool MeasurementsContainIL(IEnumerable<EMeasurementType> measurements)
        {
            return measurements.Contains(EMeasurementType.IL);
        }

        /// <summary>
        /// Length counts as an RL measurement because GetRLMeasurementValue reads it from the same
        /// RLReading.
        /// </summary>
        public static bool MeasurementsContainRL(IEnumerable<EMeasurementType> measurements)
        {
            return measurements.Any(measurement =>
                measurement == EMeasurementType.RL
                || measurement == EMeasurementType.RLa
                || measurement == EMeasurementType.RLb
                || measurement == EMeasurementType.RLtotal
                || measurement == EMeasurementType.Length);
        }

        /// <summary>
        /// Plain RL passes MeasurementsContainRL but has no case here, so it throws
        /// NotSupportedException, as IL and every other unlisted type do. Length is stored as a
        /// double and is wrapped with ReadingValue.FromDouble.
        /// </summary>
        public static ReadingValue GetRLMeasurementValue(RLReading rl, EMeasurementType measurementType)
        {
            switch (measurementType)
            {
                case EMeasurementType.RLa:
                    return rl.RLa;
                case EMeasurementType.RLb:
                    return rl.RLb;
                case EMeasurementType.RLtotal:
                    return rl.RLtotal;
                case EMeasurementType.Length:
                    return ReadingValue.FromDouble(rl.Length);
                default:
                    throw new NotSupportedException("Unsupported RL measurement type");
            }
        }
    }
}
