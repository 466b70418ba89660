namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Where polarity runs relative to the IL and RL test: in its own block, before it, or
    /// alongside it.
    /// </summary>
    public enum EPolaritySequence
    {
        #region Options

        /// <summary>
        /// Polarity test is run in its own test block.
        /// </summary>
        Separate, 

        /// <summary>
        /// Polarity test is run before the ILRL test.
        /// </summary>
        BeforeILRL, 

        /// <summary>
        /// Polarity test is run with the ILRLtest.
        /// </summary>
        WithILRL
        #endregion
    }
}
