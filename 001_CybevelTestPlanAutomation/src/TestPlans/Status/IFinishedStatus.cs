namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Final status of a test block. StatusSource tells a pass from a real test apart from one
    /// loaded from existing results.
    /// </summary>
    public interface IFinishedStatus : ITestBlockStatus
    {
        #region Properties

        /// <summary>
        /// Whether test was passed (true) or not (false).
        /// </summary>
        public bool Passed { get; }

        /// <summary>
        /// Where does the status come from (EFinishedStatusSource) - Test or existing results.
        /// </summary>
        public EFinishedStatusSource StatusSource { get; }
        #endregion
    }
}
