using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals that a new test result has been added.
    /// </summary>
    /// <param name="result">The new polarity result.</param>
    internal class NewPolarityResultMessage
    {
        /// <summary>
        /// The result is stored as given, without validation, and cannot be replaced after
        /// construction.
        /// </summary>
        public NewPolarityResultMessage(IPolarityResult result)
        {
            Result = result;
        }

        /// <summary>
        /// Gets the new polarity result.
        /// </summary>
        public IPolarityResult Result { get; private set; }
    }
}
