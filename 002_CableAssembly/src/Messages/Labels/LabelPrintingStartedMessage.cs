namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message to report label printing started.
/// </summary>
class LabelPrintingStartedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelPrintingStartedMessage"/>.
    /// </summary>
    public LabelPrintingStartedMessage()
    {
    }
}
