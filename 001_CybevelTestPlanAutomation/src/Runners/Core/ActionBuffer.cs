using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Provides a thread-safe asynchronous buffer to hold actions. Actions must be received in the order they are added.
    /// </summary>
    internal class ActionBuffer : IActionBuffer
    {
        /// <summary>
        /// BufferBlock keeps the order of sends and is safe to use from several threads.
        /// </summary>
        private readonly BufferBlock<ITestBlockAction> actionBufferDelegate;
        private readonly IResettableCancellationTokenSourceProvider internalCancellationTokenSourceProvider;
        /// <summary>
        /// Keeps a send and its cancellation together, so a token reset by a receiver cannot fall between them.
        /// A lock rather than a semaphore, because a waiter woken by the cancellation may take the action on
        /// the sending thread.
        /// </summary>
        private readonly object tokenGate = new();
        
        public ActionBuffer(IResettableCancellationTokenSourceProvider internalCancellationTokenSourceProvider)
        {
            actionBufferDelegate = new();
            this.internalCancellationTokenSourceProvider = internalCancellationTokenSourceProvider;
        }
        
        /// <summary>
        /// Clears the buffer.
        /// </summary>
        public void Reset()
        {
            while (actionBufferDelegate.TryReceive(out _)) ;
        }

        /// <summary>
        /// If there is at least one action to retrieve, this method will return the action without blocking. Otherwise, the method will asynchronously block until an action is ready.
        /// </summary>
        /// <returns>The action to be executed.</returns>
        public async Task<ITestBlockAction> DequeueAsync()
        {
            var action = await actionBufferDelegate.ReceiveAsync();
            // Taking any action except Abort resets the token cancelled by EnqueueAsync, so work
            // after the action is not cancelled; an Abort leaves it cancelled.
            if (action.Action != ETestBlockAction.Abort)
            {
                ResetCancellation();
            }
            return action;
        }
        
        /// <summary>
        /// Adds a given action to the end of the buffer, and cancels the current cancellation token source before the call returns.
        /// </summary>
        /// <param name="action">The action to be executed.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task EnqueueAsync(ITestBlockAction action)
        {
            lock (tokenGate)
            {
                // The buffer is unbounded, so Post takes the action at once, as SendAsync would.
                actionBufferDelegate.Post(action);
                // Cancelled after the send so a waiter woken by the cancellation already finds the
                // action in the buffer.
                internalCancellationTokenSourceProvider.CurrentCancellationTokenSource.Cancel();
            }
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Retrieves an action. This method blocks the calling thread.
        /// </summary>
        /// <returns>The action to be executed.</returns>
        public ITestBlockAction Dequeue()
        {
            var action = actionBufferDelegate.Receive();
            if (action.Action != ETestBlockAction.Abort)
            {
                ResetCancellation();
            }
            return action;
        }

        /// <summary>
        /// Attempts to retrieve an action from the buffer without blocking.
        /// </summary>
        /// <param name="action">When this method returns, contains the action to be executed, if it was received; otherwise, the default value.</param>
        /// <returns>True if an action was received; otherwise, false.</returns>
        public bool TryDequeue(out ITestBlockAction action)
        {
            var hasReceivedAction = actionBufferDelegate.TryReceive(out action);
            // The action is only inspected when one was received; otherwise it is the default
            // value.
            if (hasReceivedAction && action.Action != ETestBlockAction.Abort)
            {
                ResetCancellation();
            }
            return hasReceivedAction;
        }

        /// <summary>
        /// Re-arms the cancellation once an action is taken, never between a send and its cancellation.
        /// </summary>
        private void ResetCancellation()
        {
            lock (tokenGate)
            {
                internalCancellationTokenSourceProvider.CurrentCancellationTokenSource.Reset();
            }
        }
    }
}
