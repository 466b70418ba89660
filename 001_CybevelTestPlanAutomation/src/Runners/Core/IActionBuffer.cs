using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Represents a buffer of test block actions waiting to be executed.
    /// </summary>
    internal interface IActionBuffer
    {
        #region Methods

        /// <summary>
        /// Enqueues a test block action as an asynchronous operation.
        /// </summary>
        /// <param name="action">Test block action to enqueue.</param>
        public Task EnqueueAsync(ITestBlockAction action);

        /// <summary>
        /// Dequeues a test block action as an asynchronous operation.
        /// </summary>
        /// <returns>The dequeued test block action.</returns>
        public Task<ITestBlockAction> DequeueAsync();

        /// <summary>
        /// Dequeues a test block action.
        /// </summary>
        /// <returns>The dequeued test block action.</returns>
        public ITestBlockAction Dequeue();

        /// <summary>
        /// Tries to dequeue a test block action.
        /// </summary>
        /// <param name="action">The dequeued test block action, if any.</param>
        /// <returns>True if an action was dequeued; otherwise false.</returns>
        public bool TryDequeue(out ITestBlockAction action);

        /// <summary>
        /// Reset the action buffer to the initial state.
        /// </summary>
        public void Reset();
        #endregion
    }
}
