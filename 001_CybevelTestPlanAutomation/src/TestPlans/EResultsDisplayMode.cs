namespace Cybevel.TestPlanAutomation.TestPlans
{
    /// <summary>
    /// Defines options for specifying the display mode of results.
    /// </summary>
    public enum EResultsDisplayMode
    {
        #region Modes

        /// <summary>
        /// All test results are displayed.
        /// </summary>
        Full,

        /// <summary>
        /// Test results are not displayed, only pass/fail results are displayed.
        /// </summary>
        PassFailOnly

        #endregion
    }
}
