namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// Defines options for specifying a test block action.
    /// </summary>
    public enum ETestBlockAction
    {
        #region Options

        /// <summary>
        /// Actions an operator can ask for. A runner only accepts those listed in its supported
        /// actions.
        /// </summary>
        Start,
        Continue,
        Retry,
        RetryPolarity,
        RetryCable,
        RetryAll,
        RetryFailed,
        ChangeFiber,
        SavePartialResults,
        End,
        Abort,
        LoadExistingResults,
        SkipLoadingExistingResults,
        ReferenceILOnly,
        /// <summary>
        /// Pause; no runner supports it, so it is refused like any unsupported action.
        /// </summary>
        Pause

        #endregion
    }
}
