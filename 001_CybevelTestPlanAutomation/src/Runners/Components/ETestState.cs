namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Defines the test state.
    /// </summary>
    internal enum ETestState
    {
        /// <summary>
        /// Steps of the runner state machine. Each step's actions return the next state to run.
        /// </summary>
        InitializeHardware,
        PreTestRealTime,
        ConfigureReference,
        HandleExistingResults,
        TestPolarity,
        PolarityCableFinished,
        ReportPolarity,
        /// <summary>
        /// Waits for the operator to prompt DUT connection.
        /// </summary>
        ConnectDUTPrompt,
        TestCable,
        CableFinished,
        HandleAbort,
        ReportILRL,
        /// <summary>
        /// Provides testing summary.
        /// </summary>
        TestSummary,
        SavePersistentILReference,
        Cleanup,
        /// <summary>
        /// Only the starting value; no state actions are meant to run for it.
        /// </summary>
        None // used for the first state in the state machine (it should never reach the actions)
    }
}
