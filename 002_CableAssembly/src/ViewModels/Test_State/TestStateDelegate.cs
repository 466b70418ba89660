using CableAssembly.Messages;
using CableAssembly.Messages.Status;

namespace CableAssembly.ViewModels.Test_State
{
    /// <summary>
    /// Updates a class that implements <see cref="ITestStateViewModel"/> to handle test state messages.
    /// </summary>
    internal class TestStateDelegate
    {
        private readonly ITestStateViewModel target;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestStateDelegate"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public TestStateDelegate(ITestStateViewModel target)
        {
            this.target = target;
        }

        /// <summary>
        /// Handles the test started message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleTestStartedMessage(TestStartedMessage message)
        {
            // TestIsRunning is only set to true here and cleared only by the no-test and aborted
            // messages; the other statuses touch TestIsActive alone.
            target.TestIsRunning = true;
        }

        /// <summary>
        /// Handles the finished status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleFinishedStatusMessage(FinishedStatusMessage message)
        {
            // A finishing test counts as no longer active but still running until a no-test or
            // aborted message arrives.
            target.TestIsFinishing = true;
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the no test status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleNoTestStatusMessage(NoTestStatusMessage message)
        {
            target.TestIsFinishing = false;
            target.TestIsActive = false;
            // Real-time state exists only on targets that implement the wider interface; others
            // are left as they are.
            if (target is ITestStateViewModelWithRealTime withRealTime)
                withRealTime.RealTimeIsActive = false;
            // Cleared last, after the finer flags, so anything watching TestIsRunning sees the
            // other flags already reset.
            target.TestIsRunning = false;
        }

        /// <summary>
        /// Handles the test aborted status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleTestAbortedStatusMessage(TestAbortedStatusMessage message)
        {
            target.TestIsFinishing = false;
            target.TestIsActive = false;
            if (target is ITestStateViewModelWithRealTime withRealTime)
                withRealTime.RealTimeIsActive = false;
            // An abort resets the same flags, in the same order, as the no-test status.
            target.TestIsRunning = false;
        }

        /// <summary>
        /// Handles the cable failed status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleCableFailedStatusMessage(CableFailedStatusMessage message)
        {
            // A failed cable only pauses activity; the test stays running and finishing is left
            // unchanged.
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the polarity failed status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandlePolarityFailedStatusMessage(PolarityFailedStatusMessage message)
        {
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the paused status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandlePausedStatusMessage(PausedStatusMessage message)
        {
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the DUT results already exist status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleDUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatusMessage message)
        {
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the running status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleRunningStatusMessage(RunningStatusMessage message)
        {
            target.TestIsFinishing = false;
            // Running cancels any finishing state from an earlier finished message.
            target.TestIsActive = true;
        }

        /// <summary>
        /// Handles the waiting for start status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleWaitingForStartStatusMessage(WaitingForStartStatusMessage message)
        {
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the error status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleErrorStatusMessage(ErrorStatusMessage message)
        {
            target.TestIsActive = false;
        }

        /// <summary>
        /// Handles the real time status message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void HandleRealTimeStatusMessage(RealTimeStatusMessage message)
        {
            if (target is ITestStateViewModelWithRealTime withRealTime)
                withRealTime.RealTimeIsActive = true;
        }
    }
}
