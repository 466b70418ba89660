namespace CableAssembly.Messages.Refresh;

/// <summary>
/// Message indicating that the refresh process has finished.
/// </summary>
class RefreshFinishedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="RefreshFinishedMessage"/>.
    /// </summary>
    public RefreshFinishedMessage()
    {
    }
}
