using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a paused status.
/// </summary>
class PausedStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="PausedStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    public PausedStatusMessage(PausedStatus status)
    {
        // No status-kind check is done; any paused status instance is accepted.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public PausedStatus Status { get; private set; }
}
