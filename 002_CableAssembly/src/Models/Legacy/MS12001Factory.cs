/*
 * Creates legacy database objects and decides which SQL credential service each one receives.
 * Windows authentication gets none. SQL Server authentication gets the injected credential
 * service, or an in-memory service that wraps a SqlCredential supplied by the caller. Two helpers
 * work on the injected service: one passes it to an existing database object through that object's
 * migration call, and the other clears its stored credential.
 */
using Cybevel.TestPlanAutomation.Legacy;
using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CableAssembly.Models.Legacy
{
    internal class MS12001Factory : IMS12001Factory
    {
        private readonly ISqlCredentialService sqlCredentialService;

        public MS12001Factory(ISqlCredentialService sqlCredentialService)
        {
            this.sqlCredentialService = sqlCredentialService;
        }

        public Cybevel.TestPlanAutomation.Legacy.MS12001Database CreateMS12001Database(string server, string database, EAuthenticationMode authenticationMode)
        {
            // Any value other than the two known modes throws NotImplementedException, so the
            // caller receives no database object.
            switch (authenticationMode)
            {
                case EAuthenticationMode.WindowsAuthentication:
                    // Windows authentication is given no credential service, so null is passed.
                    return new Cybevel.TestPlanAutomation.Legacy.MS12001Database(server, database, authenticationMode, null);

                case EAuthenticationMode.SQLServerAuthentication:
                    // The shared injected service is passed in, so every SQL-mode database made
                    // here uses the same stored credential.
                    return new Cybevel.TestPlanAutomation.Legacy.MS12001Database(server, database, authenticationMode, sqlCredentialService);

                default:
                    throw new NotImplementedException("Factory functionality for the specified database parameters has not been implemented.");
            }
        }

        public Cybevel.TestPlanAutomation.Legacy.MS12001Database CreateMS12001DatabaseWithMemoryCredential(string server, string database, SqlCredential sqlCredential)
        {
            Cybevel.TestPlanAutomation.Legacy.MS12001Database ms12001Database;
            MemorySqlCredentialService memorySqlCredentialService;

            // A new in-memory service is built for each call around the caller's credential, so
            // the injected service is not touched here.
            memorySqlCredentialService = new MemorySqlCredentialService(sqlCredential);

            // The mode is fixed to SQL Server authentication, because this path exists only to
            // carry a SqlCredential.
            ms12001Database = new Cybevel.TestPlanAutomation.Legacy.MS12001Database(server, database, EAuthenticationMode.SQLServerAuthentication, memorySqlCredentialService);

            return ms12001Database;
        }

        public async Task MigrateFromMemoryCredentialAsync(Cybevel.TestPlanAutomation.Legacy.MS12001Database ms12001Database)
        {
            // MS12001Database calls this only after the connection test succeeds and only when a
            // credential was supplied.
            await ms12001Database.MigrateSqlCredentialServiceAsync(sqlCredentialService);
        }

        public async Task MigrateFromCredentialAsync()
        {
            // Only the injected service's credential is cleared, and no database object is
            // involved.
            await sqlCredentialService.ClearCredentialAsync();
        }
    }
}
