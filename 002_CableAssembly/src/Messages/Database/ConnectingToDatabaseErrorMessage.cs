namespace CableAssembly.Messages.Database;

/// <summary>
/// Message to report that there was a problem connecting to the database.
/// </summary>
class ConnectingToDatabaseErrorMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="ConnectingToDatabaseErrorMessage"/>.
    /// </summary>
    public ConnectingToDatabaseErrorMessage()
    {
    }
}
