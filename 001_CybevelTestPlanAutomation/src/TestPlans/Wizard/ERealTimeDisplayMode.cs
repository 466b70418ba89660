namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Defines options for specifying a real time display mode.
    /// </summary>
    public enum ERealTimeDisplayMode
    {
        #region Modes

        /// <summary>
        /// Technical and product sensitive graphics and reports are displayed.
        /// </summary>
        Full,

        /// <summary>
        /// Technical graphics are not displayed but product sensitive reports are displayed.
        /// </summary>
        Fast,

        /// <summary>
        /// Technical and product sensitive reports are not displayed.
        /// </summary>
        Disabled

        #endregion
    }
}
