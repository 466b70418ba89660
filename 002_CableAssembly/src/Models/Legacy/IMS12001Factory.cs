using Cybevel.TestPlanAutomation.Legacy;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace CableAssembly.Models.Legacy
{
    /// <summary>
    /// Creates legacy MS12001 database objects and moves their SQL credentials.
    /// </summary>
    internal interface IMS12001Factory
    {
        /// <summary>
        /// Creates a database object that uses the stored credential for SQL Server authentication.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="database">The database.</param>
        /// <param name="authenticationMode">The authentication mode.</param>
        /// <returns>The database object.</returns>
        Cybevel.TestPlanAutomation.Legacy.MS12001Database CreateMS12001Database(string server, string database, EAuthenticationMode authenticationMode);

        /// <summary>
        /// Creates a database object that keeps the credential in memory.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="database">The database.</param>
        /// <param name="sqlCredential">The SQL credential.</param>
        /// <returns>The database object.</returns>
        Cybevel.TestPlanAutomation.Legacy.MS12001Database CreateMS12001DatabaseWithMemoryCredential(string server, string database, SqlCredential sqlCredential);

        /// <summary>
        /// Saves the in-memory credential of the database object to the stored credential.
        /// </summary>
        /// <param name="ms12001Database">The database object.</param>
        Task MigrateFromMemoryCredentialAsync(Cybevel.TestPlanAutomation.Legacy.MS12001Database ms12001Database);

        /// <summary>
        /// Removes the stored credential.
        /// </summary>
        Task MigrateFromCredentialAsync();
    }
}
