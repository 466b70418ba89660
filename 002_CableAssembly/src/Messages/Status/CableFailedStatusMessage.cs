using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a cable failed status.
/// </summary>
class CableFailedStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="CableFailedStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    public CableFailedStatusMessage(CableFailedStatus status)
    {
        // Unlike most status messages here, the status kind is not checked against an expected
        // value.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public CableFailedStatus Status { get; private set; }
}
