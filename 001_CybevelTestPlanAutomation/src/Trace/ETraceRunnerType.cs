namespace Cybevel.TestPlanAutomation.Trace
{
    /// <summary>
    /// Defines options for specifying the test block runner for tracing purposes.
    /// </summary>
    public enum ETraceRunnerType
    {
        #region Properties

        /// <summary>
        /// Runner type written to trace output, including the runner that does both RLM and PTM
        /// work.
        /// </summary>
        RLMTestBlockRunner,
        PTMTestBlockRunner,
        RLMAndPTMTestBlockRunner,
        RDSPTestBlockRunner,

        #endregion
    }
}
