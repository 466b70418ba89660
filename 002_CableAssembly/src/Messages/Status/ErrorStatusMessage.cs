using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is an error status.
/// </summary>
class ErrorStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="ErrorStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public ErrorStatusMessage(ErrorStatus status)
    {
        // Receivers of this message can assume the status kind is Error; anything else is
        // rejected.
        if (status.Status != EStatus.Error)
        {
            // Thrown before assignment, so no message is ever built with a mismatched status.
            throw new ArgumentException("Status is not an error status.");
        }

        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public ErrorStatus Status { get; private set; }
}
