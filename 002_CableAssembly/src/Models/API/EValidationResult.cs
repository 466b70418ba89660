namespace CableAssembly.Models.API
{
    /// <summary>
    /// Outcome of validating a test pushed through the API.
    /// </summary>
    internal enum EValidationResult
    {
        /// <summary>
        /// The test plan and test block were found and the hardware can run the test block.
        /// </summary>
        TestIsValid,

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
