namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message indicating that the label exporting process has started.
/// </summary>
class LabelExportingStartedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelExportingStartedMessage"/>
    /// </summary>
    public LabelExportingStartedMessage()
    {
    }
}
