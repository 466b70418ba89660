using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a real-time status.
/// </summary>
class RealTimeStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="RealTimeStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public RealTimeStatusMessage(RealTimeStatus status)
    {
        // Receivers can rely on the kind being RealTime; any other kind throws before assignment.
        if (status.Status != EStatus.RealTime)
        {
            throw new ArgumentException("Status is not a real time status.");
        }

        // Reached only for a RealTime status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public RealTimeStatus Status { get; private set; }
}
