namespace Cybevel.TestPlanAutomation.Servers
{
    /// <summary>
    /// Defines options for whether a DUT has a set of results at the server or not.
    /// </summary>
    public enum EDUTTestState
    {
        #region DUT TEST STATES
        /// <summary>
        /// Incomplete means results exist but not all of them; NoResults means there are none.
        /// </summary>
        Incomplete,
        Complete,
        NoResults,
        #endregion
    }
}
