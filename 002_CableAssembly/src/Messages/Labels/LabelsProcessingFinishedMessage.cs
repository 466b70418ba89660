namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message to report label processing finished.
/// </summary>
class LabelsProcessingFinishedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelsProcessingFinishedMessage"/>.
    /// </summary>
    public LabelsProcessingFinishedMessage()
    {
    }
}
