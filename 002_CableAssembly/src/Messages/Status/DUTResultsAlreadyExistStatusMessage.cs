using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a DUT results already exist status.
/// </summary>
class DUTResultsAlreadyExistStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="DUTResultsAlreadyExistStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    public DUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatus status)
    {
        // No status-kind check is done here, so any instance of this type is accepted.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public DUTResultsAlreadyExistStatus Status { get; private set; }
}
