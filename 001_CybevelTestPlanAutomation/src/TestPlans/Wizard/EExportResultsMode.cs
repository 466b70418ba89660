namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Chooses which channels go into exported results: only passed ones, or all of them. The file
    /// name does not match the type name.
    /// </summary>
    public enum EExportResultsMode
    {
        #region Options

        /// <summary>
        /// Only the results for channels that have passed will be exported.
        /// </summary>
        PassOnly,

        /// <summary>
        /// Results for all channels will be exported.
        /// </summary>
        All
        #endregion
    }
}
