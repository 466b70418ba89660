using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a testing cable status.
/// </summary>
class TestingCableStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestingCableStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public TestingCableStatusMessage(TestingCableStatus status)
    {
        // Receivers can rely on the TestingCable kind; any other kind throws before the status is
        // stored.
        if (status.Status != EStatus.TestingCable)
        {
            throw new ArgumentException("Status is not a testing cable status.");
        }

        // Reached only for a TestingCable status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestingCableStatus Status { get; private set; }
}
