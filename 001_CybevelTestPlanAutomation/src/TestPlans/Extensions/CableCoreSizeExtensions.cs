using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Extensions
{
    /// <summary>
    /// Extension methods concerning <see cref="ECableCoreSize"/>
    /// </summary>
    internal static class CableCoreSizeExtensions
    {
        /// <summary>
        /// Gets a value indicating whether a <see cref="ECableCoreSize"/> is singlemode.
        /// </summary>
        public static bool IsSinglemode(this ECableCoreSize cableCoreSize)
        {
            // Only SingleMode counts; any other size returns false.
            return cableCoreSize == ECableCoreSize.SingleMode;
        }

        /// <summary>
        /// Gets a value indicating whether a <see cref="ECableCoreSize"/> is multimode.
        /// </summary>
        public static bool IsMultimode(this ECableCoreSize cableCoreSize)
        {
            // Both multimode sizes count; a size that is neither returns false from both methods.
            return cableCoreSize == ECableCoreSize.Multimode50 || cableCoreSize == ECableCoreSize.Multimode62_5;
        }
    }
}
