using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals that a new test result has been added.
    /// </summary>
    /// <param name="result">The new test result.</param>
    internal class NewTestResultMessage
    {
        /// <summary>
        /// The test result is stored as given, without validation, and cannot be replaced after
        /// construction.
        /// </summary>
        public NewTestResultMessage(TestReadingResult result)
        {
            Result = result;
        }

        /// <summary>
        /// Gets the new test result.
        /// </summary>
        public TestReadingResult Result { get; private set; }
    }
}
