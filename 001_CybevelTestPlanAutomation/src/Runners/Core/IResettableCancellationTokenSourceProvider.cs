using Cybevel.Core.Threading;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// This interface represents a resettable cancellation token.
    /// </summary>
    internal interface IResettableCancellationTokenSourceProvider
    {
        #region Properties

        /// <summary>
        /// Get the current resettable cancellation token source, or null if not set.
        /// </summary>
        public ResettableCancellationTokenSource? CurrentCancellationTokenSource { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Set the current resettable cancellation token source.
        /// </summary>
        /// <param name="cancellationTokenSource">The resettable cancellation token source.</param>
        public void SetCancellationTokenSource(ResettableCancellationTokenSource cancellationTokenSource);


        /// <summary>
        /// Reset the resettable cancellation token source to the initial state.
        /// </summary>
        public void Reset();
        #endregion
    }
}
