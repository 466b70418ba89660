using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is the "test aborted" status.
/// </summary>
class TestAbortedStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestAbortedStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public TestAbortedStatusMessage(TestBlockStatus status)
    {
        // A general TestBlockStatus is accepted, so this check alone limits the message to
        // TestAborted.
        if (status.Status != EStatus.Aborted)
        {
            throw new ArgumentException("Status is not an aborted status.");
        }

        // Reached only for a TestAborted status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestBlockStatus Status { get; private set; }
}
