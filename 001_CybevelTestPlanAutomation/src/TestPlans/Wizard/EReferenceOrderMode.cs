namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Order in which reference steps are taken. Channel follows the measurement order; TestType
    /// groups all IL references before all RL references.
    /// </summary>
    public enum EReferenceOrderMode
    {
        #region Modes

        /// <summary>
        /// Reference procedures are carried out per channel in the IL then RL order, same as measurements are taken.
        /// Ordering is: Fiber -> IL Wavelength -> RL Wavelength -> Single Ended vs. Dual Ended
        /// </summary>
        Channel,

        /// <summary>
        /// Reference procedures are carried out per type of procedure. All ILs, then all RLs are done.
        /// Ordering is: Fiber -> Single Ended vs. Dual Ended -> IL vs. RL -> Wavelength
        /// </summary>
        TestType

        #endregion
    }
}
