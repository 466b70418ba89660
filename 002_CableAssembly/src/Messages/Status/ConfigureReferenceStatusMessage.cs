using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is a configure reference status.
/// </summary>
class ConfigureReferenceStatusMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="ConfigureReferenceStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status to report.</param>
    /// <exception cref="ArgumentException"></exception>
    public ConfigureReferenceStatusMessage(ConfigureReferenceStatus status)
    {
        // Guards the message type: only a ConfigureReference status may travel in this message, so
        // receivers can rely on the kind.
        if (status.Status != EStatus.ConfigureReference)
        {
            // Thrown before Status is assigned, so an object with a mismatched status is never
            // created.
            throw new ArgumentException("Status must be ConfigureReference", nameof(status));
        }

        Status = status;
    }

    /// <summary>
    /// The configure reference status.
    /// </summary>
    public ConfigureReferenceStatus Status { get; private set; }
}
