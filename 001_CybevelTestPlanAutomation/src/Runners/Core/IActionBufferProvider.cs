namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Holds the action buffer the runner is using now. Setting a new buffer replaces it, and reset
    /// puts the provider back to its initial state.
    /// </summary>
    internal interface IActionBufferProvider
    {
        #region Properties

        /// <summary>
        /// Gets the current actions buffer.
        /// </summary>
        IActionBuffer CurrentActionBuffer { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the action buffer.
        /// </summary>
        /// <param name="actionBuffer">The action buffer.</param>
        public void SetActionBuffer(IActionBuffer actionBuffer);

        /// <summary>
        /// Reset the action buffer provider to the initial state.
        /// </summary>
        public void Reset();
        #endregion
    }
}
