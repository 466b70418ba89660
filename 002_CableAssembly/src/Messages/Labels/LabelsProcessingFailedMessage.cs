namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message to report that the label processing failed.
/// </summary>
class LabelsProcessingFailedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelsProcessingFailedMessage"/>.
    /// </summary>
    /// <param name="exception">The exception that occurred.</param>
    /// <param name="details">Additional details on why the label processing failed.</param>
    public LabelsProcessingFailedMessage(Exception exception, IEnumerable<string> details)
    {
        // The exception is stored as given.
        Exception = exception;
        // Copies the details into a list once, so a lazy sequence is not enumerated again and
        // later changes to the source do not show up; a null argument throws here.
        Details = details.ToList();
    }

    /// <summary>
    /// The exception that occurred.
    /// </summary>
    public Exception Exception { get; private set; }
    
    /// <summary>
    /// Additional details on why the label processing failed.
    /// </summary>
    public IReadOnlyList<string> Details { get; private set; }
}
