using Cybevel.TestPlanAutomation.Legacy;

namespace CableAssembly.Messages.Database;

/// <summary>
/// Message for when the current database has changed
/// </summary>
class DatabaseChangedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="DatabaseChangedMessage"/>.
    /// </summary>
    /// <param name="newDatabase">The new database.</param>
    public DatabaseChangedMessage(MS12001Database? newDatabase)
    {
        // Null means no database is currently set.
        NewDatabase = newDatabase;
    }

    /// <summary>
    /// The new database.
    /// </summary>
    public MS12001Database? NewDatabase { get; private set; }
}
