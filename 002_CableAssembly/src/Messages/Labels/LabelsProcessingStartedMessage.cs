namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message to report label processing started.
/// </summary>
class LabelsProcessingStartedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelsProcessingStartedMessage"/>.
    /// </summary>
    public LabelsProcessingStartedMessage()
    {
    }
}
