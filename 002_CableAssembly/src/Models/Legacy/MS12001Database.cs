/*
 * Holds the current legacy database connection and switches it as one unit. SetDatabaseAsync asks
 * the factory for a new database object and tests its connection. It then adjusts the stored SQL
 * credential, commits the public properties and sends DatabaseChangedMessage. If any step throws,
 * the previous database object and IsConnected are put back and the exception is rethrown.
 * ClearDatabaseAsync clears the stored credential, resets every property to its default and sends
 * DatabaseClearedMessage.
 */
using CableAssembly.Messages.Database;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.TestPlanAutomation.Legacy;
using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CableAssembly.Models.Legacy
{
    internal class MS12001Database
    {
        /// <summary>
        /// Null until a SetDatabaseAsync call succeeds, and set back to null by ClearDatabaseAsync.
        /// </summary>
        private Cybevel.TestPlanAutomation.Legacy.MS12001Database? ms12001Database;
        private readonly IMS12001Factory ms12001Factory;
        private readonly IMessenger messenger;

        public MS12001Database(IMS12001Factory ms12001Factory, IMessenger messenger)
        {
            this.ms12001Factory = ms12001Factory;
            this.messenger = messenger;

            // Empty strings keep Server and Database non-null before any connection, and
            // ClearDatabaseAsync restores the same values.
            this.Server = String.Empty;
            this.Database = String.Empty;
        }

        public bool IsConnected { get; private set; }
        public string Server { get; private set; }
        public string Database { get; private set; }
        public EAuthenticationMode AuthenticationMode { get; private set; }

        public async Task SetDatabaseAsync(string server, string database, EAuthenticationMode authenticationMode, SqlCredential? sqlCredential = null)
        {
            //Back up previous connection properties.
            Cybevel.TestPlanAutomation.Legacy.MS12001Database? oldDatabase = ms12001Database;
            // Only the database object and IsConnected are backed up, because Server, Database and
            // AuthenticationMode are written only after every awaited step has succeeded.
            bool oldIsConnected = this.IsConnected;

            try
            {
                // For SQL Server authentication, a null credential uses the factory's plain
                // creation with its injected credential service. A supplied credential is instead
                // wrapped in an in-memory service.
                switch (authenticationMode)
                {
                    case EAuthenticationMode.WindowsAuthentication:
                        ms12001Database = ms12001Factory.CreateMS12001Database(server, database, authenticationMode);
                        break;

                    case EAuthenticationMode.SQLServerAuthentication:
                        if(sqlCredential == null)
                        {
                            ms12001Database = ms12001Factory.CreateMS12001Database(server, database, authenticationMode);
                        }
                        else
                        {
                            ms12001Database = ms12001Factory.CreateMS12001DatabaseWithMemoryCredential(server, database, sqlCredential);
                        }

                        break;
                }

                // The connection is tested before any property changes, so a failed test leaves
                // the public state as it was and goes straight to the rollback in the catch block.
                await ms12001Database!.TestConnectionAsync();

                //Migrate SQL credential to badges only if the authentication mode is SQL, and we're specifying an existing credential to migrate (at launch).
                if(authenticationMode == EAuthenticationMode.SQLServerAuthentication && sqlCredential != null)
                {
                    // This runs only when a credential was passed in. The factory hands the
                    // injected credential service to the new database object.
                    await ms12001Factory.MigrateFromMemoryCredentialAsync(ms12001Database!);
                }
                //If the new authentication mode is Windows, clear SQL credentials configured in badges.
                else if(authenticationMode == EAuthenticationMode.WindowsAuthentication)
                {
                    // Choosing Windows authentication clears any SQL credential kept by the
                    // factory's credential service.
                    await ms12001Factory.MigrateFromCredentialAsync();
                }

                //If we manage to connect, update the connection properties appropriately.
                Server = server;
                // These properties are set only after the connection test and the credential step
                // have both succeeded, so the catch block has no need to restore them.
                Database = database;
                AuthenticationMode = authenticationMode;

                IsConnected = true;

                // The message is sent last, so receivers already see the updated properties and
                // IsConnected set to true.
                messenger.Send(new DatabaseChangedMessage(ms12001Database!));
            }
            catch (Exception)
            {
                //Restore previous connection properties where necessary.
                ms12001Database = oldDatabase;
                IsConnected = oldIsConnected;

                // The bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// The stored credential is cleared first, so if that call throws, the connection and
        /// properties stay unchanged.
        /// </summary>
        public async Task ClearDatabaseAsync()
        {
            //Clear the credential service - we're opening with default credentials.
            await ms12001Factory.MigrateFromCredentialAsync();

            ms12001Database = null;

            Server = String.Empty;
            Database = String.Empty;
            // Windows authentication is the default mode after a clear.
            AuthenticationMode = EAuthenticationMode.WindowsAuthentication;

            IsConnected = false;

            messenger.Send(new DatabaseClearedMessage());
        }
    }
}
