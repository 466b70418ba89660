namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Raw
{
    /// <summary>
    /// Represents an interface of a test element.
    /// </summary>
    internal interface ITestElement
    {
        #region Properties

        /// <summary>
        /// Type of test element.
        /// </summary>
        public string Type { get; set; }
        #endregion
    }
}
