namespace CableAssembly.Messages.Refresh;

/// <summary>
/// Message indicating that the refresh process has started.
/// </summary>
internal class RefreshStartedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="RefreshStartedMessage"/>.
    /// </summary>
    public RefreshStartedMessage()
    {
    }
}
