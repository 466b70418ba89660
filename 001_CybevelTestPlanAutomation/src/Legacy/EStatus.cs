namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>
    /// Defines options for specifying test status.
    /// </summary>
    internal enum EStatus
    {
        #region Options

        /// <summary>
        /// Not completed.
        /// </summary>
        NotCompleted,

        /// <summary>
        /// Test successfully completed.
        /// </summary>
        Passed,

        /// <summary>
        /// Test has a warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// Test failed.
        /// </summary>
        Failed,

        /// <summary>
        /// Skipped.
        /// </summary>
        Skipped,

        /// <summary>
        /// Insertion Loss is miss-finding underlimit error.
        /// </summary>
        ILUnderlimit

        #endregion
    }
}
