namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message indicating that the label exporting process has failed.
/// </summary>
class LabelExportingFailedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelExportingFailedMessage"/>
    /// </summary>
    /// <param name="message">The reason why the process failed.</param>
    public LabelExportingFailedMessage(string message)
    {
        // Receivers show this text as the reason the export failed.
        Message = message;
    }

    /// <summary>
    /// The reason why the process failed.
    /// </summary>
    public string Message { get; private set; }
}
