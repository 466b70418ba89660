using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a waiting for start stats.
/// </summary>
class WaitingForStartStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="WaitingForStartStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public WaitingForStartStatusMessage(RealTimeStatus status)
    {
        // The status type is RealTimeStatus, but only the WaitingForStart kind is accepted, which
        // keeps this message apart from RealTimeStatusMessage.
        if (status.Status != EStatus.WaitingForStart)
        {
            throw new ArgumentException("Status is not a waiting for start status.");
        }

        // Reached only for a WaitingForStart status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public RealTimeStatus Status { get; private set; }
}
