namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message to report that the label printing failed.
/// </summary>
class LabelPrintingFailedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelPrintingFailedMessage"/>.
    /// </summary>
    /// <param name="exception">The exception that occurred.</param>
    public LabelPrintingFailedMessage(Exception exception)
    {
        // The exception is kept whole so receivers can read both its type and its message.
        Exception = exception;
    }

    /// <summary>
    /// The exception that occurred.
    /// </summary>
    public Exception Exception { get; private set; }
}
