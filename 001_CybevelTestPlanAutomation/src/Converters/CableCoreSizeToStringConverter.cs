/*
 * Translates cable core sizes to and from upper-case string tokens. Convert and ConvertBack are
 * exact inverses over the three sizes, so a value survives a round trip: Multimode50 becomes
 * "CORE_SIZE__MULTIMODE_50" and then Multimode50 again.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class CableCoreSizeToStringConverter
    {
        public string Convert(ECableCoreSize cableCoreSize)
        {
            switch (cableCoreSize)
            {
                case ECableCoreSize.SingleMode:
                    return "CORE_SIZE__SINGLEMODE";
                case ECableCoreSize.Multimode50:
                    return "CORE_SIZE__MULTIMODE_50";
                case ECableCoreSize.Multimode62_5:
                    return "CORE_SIZE__MULTIMODE_62_5";
                default:
                    throw new ArgumentException("Unsupported cable core size.");
            }
        }

        public ECableCoreSize ConvertBack(string resultType)
        {
            // Matching is exact and case-sensitive, so "core_size__singlemode" falls through to
            // the default. A null string also reaches the default and throws ArgumentException.
            switch (resultType)
            {
                case "CORE_SIZE__SINGLEMODE":
                    return ECableCoreSize.SingleMode;
                case "CORE_SIZE__MULTIMODE_50":
                    return ECableCoreSize.Multimode50;
                case "CORE_SIZE__MULTIMODE_62_5":
                    return ECableCoreSize.Multimode62_5;
                default:
                    throw new ArgumentException("Unsupported cable core size.");
            }
        }
    }
}
