using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a finished status.
/// </summary>
class FinishedStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="FinishedStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    public FinishedStatusMessage(IFinishedStatus status)
    {
        // Accepts any finished status through the interface, with no kind check.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public IFinishedStatus Status { get; private set; }
}
