using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a testing polarity fibers status.
/// </summary>
class TestingPolarityFibersStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestingPolarityFibersStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public TestingPolarityFibersStatusMessage(TestingPolarityFibersStatus status)
    {
        // Only the TestingPolarityFibers kind is accepted; any other kind throws before the status
        // is stored.
        if (status.Status != EStatus.TestingPolarityFiber)
        {
            throw new ArgumentException("Status is not a testing fiber status.");
        }

        // Reached only for a TestingPolarityFibers status.
        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestingPolarityFibersStatus Status { get; private set; }
}
