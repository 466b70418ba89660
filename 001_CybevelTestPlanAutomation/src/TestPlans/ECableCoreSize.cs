namespace Cybevel.TestPlanAutomation.TestPlans
{
    /// <summary>
    /// Cable core size.
    /// </summary>
    public enum ECableCoreSize
    {
        /// <summary>
        /// Fiber core size of the cable; the names give single mode or the multimode core in
        /// microns.
        /// </summary>
        SingleMode,
        Multimode50,
        Multimode62_5
    }
}
