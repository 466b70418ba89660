using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a polarity failed status.
/// </summary>
class PolarityFailedStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="PolarityFailedStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public PolarityFailedStatusMessage(TestBlockStatus status)
    {
        // The parameter is the general TestBlockStatus, so this kind check is the only thing that
        // limits the message to PolarityFailed.
        if (status.Status != EStatus.PolarityFailed)
        {
            throw new ArgumentException("Status is not a polarity failed status.");
        }

        // Reached only for a PolarityFailed status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestBlockStatus Status { get; private set; }
}
