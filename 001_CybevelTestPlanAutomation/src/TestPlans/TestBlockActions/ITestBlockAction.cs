namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// Interface for test block actions defined by users.
    /// </summary>
    public interface ITestBlockAction
    {
        #region Properties

        /// <summary>
        /// Test block action.
        /// </summary>
        public ETestBlockAction Action { get; }
        #endregion
    }
}
