namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals a failure to start the server.
    /// </summary>
    /// <param name="errorMessage">The reason for failure.</param>
    internal class FailedToStartServerMessage
    {
        /// <summary>
        /// Only the exception text is carried. APIServer sends this when its listener fails to
        /// start.
        /// </summary>
        public FailedToStartServerMessage(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Error message.
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
