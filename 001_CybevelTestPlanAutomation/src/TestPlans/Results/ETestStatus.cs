namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Defines options for specifying a test block pass/fail status.
    /// </summary>
    internal enum ETestStatus
    {
        #region Options

        /// <summary>
        /// Test passed.
        /// </summary>
        Pass,

        /// <summary>
        /// Test failed.
        /// </summary>
        Fail,

        /// <summary>
        /// Not all results exist to evaluate pass/fail.
        /// </summary>
        Incomplete
        #endregion
    }
}
