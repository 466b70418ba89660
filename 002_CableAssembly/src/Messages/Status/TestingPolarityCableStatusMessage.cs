using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a testing polarity cable status.
/// </summary>
class TestingPolarityCableStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestingPolarityCableStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public TestingPolarityCableStatusMessage(TestingPolarityCableStatus status)
    {
        // Only the TestingPolarityCable kind is accepted; any other kind throws before the status
        // is stored.
        if (status.Status != EStatus.TestingPolarityCable)
        {
            throw new ArgumentException("Status is not a testing polarity cable status.");
        }

        // Reached only for a TestingPolarityCable status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestingPolarityCableStatus Status { get; private set; }
}
