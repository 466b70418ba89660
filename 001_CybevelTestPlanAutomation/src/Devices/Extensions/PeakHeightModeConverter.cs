/*
 * Maps peak height modes to and from the short strings used in the meter's commands: "upc" is
 * Measured and "apc" is Internal.
 */
using System;

namespace Cybevel.TestPlanAutomation.Devices.Extensions
{
    internal class PeakHeightModeConverter : Cybevel.Core.Converters.IEnumConverter<EPeakHeightMode>
    {
        /// <summary>
        /// The match is exact and case-sensitive, so null, other text or text with surrounding
        /// whitespace throws ArgumentException.
        /// </summary>
        public EPeakHeightMode ToEnum(string value)
        {
            switch (value)
            {
                case "upc":
                    return EPeakHeightMode.Measured;
                case "apc":
                    return EPeakHeightMode.Internal;
                default:
                    throw new ArgumentException("Value has no matching peak height mode.");
            }
        }

        /// <summary>
        /// Enum values other than these two throw NotImplementedException.
        /// </summary>
        public string ToString(EPeakHeightMode value)
        {
            switch (value)
            {
                case EPeakHeightMode.Measured:
                    return "upc";
                case EPeakHeightMode.Internal:
                    return "apc";
                default:
                    throw new NotImplementedException("Support for the specified peak height mode has not been implemented.");
            }
        }
    }
}
