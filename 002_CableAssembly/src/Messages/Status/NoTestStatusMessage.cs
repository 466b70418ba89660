using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is the "no test" status.
/// </summary>
class NoTestStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="NoTestStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <param name="measurementMode">The measurement mode to use.</param>
    /// <exception cref="ArgumentException"></exception>
    public NoTestStatusMessage(TestBlockStatus status, EMeasurementMode measurementMode)
    {
        // Only the None status kind is accepted; the measurement mode travels along because
        // receivers need both values together.
        if (status.Status != EStatus.None)
        {
            // Thrown before either property is set.
            throw new ArgumentException("Status is not a no test status.");
        }

        // Both values are assigned only after the check has passed.
        Status = status;
        MeasurementMode = measurementMode;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public TestBlockStatus Status { get; private set; }

    /// <summary>
    /// The measurement mode.
    /// </summary>
    public EMeasurementMode MeasurementMode { get; private set; }
}
