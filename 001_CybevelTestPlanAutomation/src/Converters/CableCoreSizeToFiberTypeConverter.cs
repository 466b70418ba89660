/*
 * Reduces a test plan's cable core size to a hardware fiber type. Single mode becomes SM, and both
 * multimode sizes become MM, so the 50 and 62.5 variants can no longer be told apart afterwards.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;

namespace Cybevel.TestPlanAutomation.Converters
{
    public class CableCoreSizeToFiberTypeConverter
    {
        public CableCoreSizeToFiberTypeConverter()
        {
        }

        public EFiberType Convert(ECableCoreSize cableCoreSize)
        {
            switch (cableCoreSize)
            {
                case ECableCoreSize.SingleMode:
                    return EFiberType.SM;
                case ECableCoreSize.Multimode50:
                case ECableCoreSize.Multimode62_5:
                    return EFiberType.MM;
                // Values outside the three known sizes throw.
                default:
                    throw new System.NotImplementedException("Unimplemented cable core size.");
            }
        }
    }
}
