using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is the "running" status.
/// </summary>
class RunningStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="RunningStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public RunningStatusMessage(TestBlockStatus status)
    {
        // The parameter is a general TestBlockStatus, so this check is what restricts the message
        // to Running.
        if (status.Status != EStatus.Running)
        {
            throw new ArgumentException("Status is not a running status.");
        }

        // Reached only for a Running status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestBlockStatus Status { get; private set; }
}
