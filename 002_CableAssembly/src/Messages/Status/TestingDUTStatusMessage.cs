using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a testing DUT status.
/// </summary>
class TestingDUTStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestingDUTStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public TestingDUTStatusMessage(TestingDUTStatus status)
    {
        // Only the TestingDUT kind is accepted, so receivers can treat the status as a DUT test in
        // progress.
        if (status.Status != EStatus.TestingDUT)
        {
            throw new ArgumentException("Status is not a testing DUT status.");
        }

        // Reached only for a TestingDUT status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestingDUTStatus Status { get; private set; }
}
