namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Defines options for specifying the source of a finished status.
    /// </summary>
    public enum EFinishedStatusSource
    {
        #region Options

        /// <summary>
        /// Represents that the status source is a test.
        /// </summary>
        Test,

        /// <summary>
        /// Represents that the status source is an existing results load.
        /// </summary>
        ExistingResultsLoad
        #endregion
    }
}
