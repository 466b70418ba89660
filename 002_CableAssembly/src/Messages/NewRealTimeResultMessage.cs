using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals that a new test result has been added.
    /// </summary>
    /// <param name="result">The new real time reading result.</param>
    internal class NewRealTimeResultMessage
    {
        /// <summary>
        /// The reading result is stored as given, without validation, and cannot be replaced after
        /// construction.
        /// </summary>
        public NewRealTimeResultMessage(RealTimeReadingResult result)
        {
            Result = result;
        }

        /// <summary>
        /// Gets the new real time reading result.
        /// </summary>
        public RealTimeReadingResult Result { get; private set; }
    }
}
