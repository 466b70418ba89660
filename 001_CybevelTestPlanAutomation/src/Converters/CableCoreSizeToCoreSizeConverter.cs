/*
 * Maps each of the three cable core sizes in a test plan onto the matching hardware core size, one
 * to one.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;

namespace Cybevel.TestPlanAutomation.Converters
{
    public class CableCoreSizeToCoreSizeConverter
    {
        public CableCoreSizeToCoreSizeConverter()
        {
        }

        public ECoreSize Convert(ECableCoreSize cableCoreSize)
        {
            switch (cableCoreSize)
            {
                case ECableCoreSize.SingleMode:
                    return ECoreSize.SingleMode;
                case ECableCoreSize.Multimode50:
                    return ECoreSize.Multimode50;
                case ECableCoreSize.Multimode62_5:
                    return ECoreSize.Multimode62_5;
                // Any other value, such as an integer cast to the enum, throws rather than falling
                // back to a default size.
                default:
                    throw new System.NotImplementedException("Unimplemented cable core size.");
            }
        }
    }
}
