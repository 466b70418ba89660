namespace CableAssembly.Models.API
{
    /// <summary>
    /// Response to an external test message; the API server maps each to an HTTP status.
    /// </summary>
    internal enum EExternalTestMessageResponse
    {
        /// <summary>
        /// The test was loaded.
        /// </summary>
        TestLoaded,

        /// <summary>
        /// Existing results were asked for, but no DUT results exist for the test block.
        /// </summary>
        NoDUTResultsExistForTestBlock,

        /// <summary>
        /// DUT results exist, but for a different test plan.
        /// </summary>
        DUTResultsExistForDifferentTestPlan,

        /// <summary>
        /// Another test is already in progress.
        /// </summary>
        TestAlreadyInProgress,

        /// <summary>
        /// The test server does not contain the test plan.
        /// </summary>
        CouldNotFindTestPlan,

        /// <summary>
        /// The test plan does not contain the test block.
        /// </summary>
        CouldNotFindTestBlock,

        /// <summary>
        /// The test plan is invalid.
        /// </summary>
        InvalidTestPlan,

        /// <summary>
        /// The station's hardware cannot run the test block.
        /// </summary>
        HardwareCannotRunTestBlock
    }
}
