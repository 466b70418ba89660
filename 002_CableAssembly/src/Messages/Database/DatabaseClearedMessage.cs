namespace CableAssembly.Messages.Database;

/// <summary>
/// Message to report that the database has no information.
/// </summary>
class DatabaseClearedMessage
{
    /// <summary>
    /// Carries no data; the message type alone is the signal.
    /// </summary>
    public DatabaseClearedMessage()
    {
    }
}
