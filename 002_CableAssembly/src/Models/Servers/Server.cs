/*
 * Keeps one connection to an XNS server created by XNSFactory, along with a cache of that server's
 * version, test plans and stations. The two Set methods replace the connection, reload the cache,
 * set IsConnected and send ServerChangedMessage. On an exception they restore the previous
 * connection, lists and flag before rethrowing. RefreshAsync reloads the cache on the current
 * connection. The remaining methods pass calls through to that connection, and the property
 * getters throw InvalidOperationException until a connection exists.
 */
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Cybevel.Hardware.Devices.General;
using CommunityToolkit.Mvvm.Messaging;
using CableAssembly.Messages;

namespace CableAssembly.Models.Servers
{
    internal class Server
    {
        private readonly XNSFactory serverFactory;
        private IXNS? serverConnection;
        private readonly ICatalogProvider catalogProvider;
        private readonly IMessenger messenger;


        /// <summary>
        /// These cached values are replaced on every successful connect or refresh, and the getters
        /// only return them once a connection exists.
        /// </summary>
        private List<TestPlanRecord> testPlans;
        private List<IStation> stations;
        private Cybevel.Version version;
        private bool isConnected;

        public Server(XNSFactory serverFactory, ICatalogProvider catalogProvider, IMessenger messenger)
        {
            this.serverFactory = serverFactory;
            this.catalogProvider = catalogProvider;
            this.messenger = messenger;
        }

        public IReadOnlyList<TestPlanRecord> TestPlans
        {
            get
            {
                // Every getter in this class except IsConnected uses this same guard against a
                // missing connection.
                if(serverConnection is null)
                {
                    throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No server connection has been established."));
                }

                return testPlans;
            }
        }

        public IReadOnlyList<IStation> Stations
        {
            get
            {
                if(serverConnection is null)
                {
                    throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No server connection has been established."));
                }

                return stations;
            }
        }

        public string Address
        {
            get
            {
                if(serverConnection is null)
                {
                    throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No server connection has been established."));
                }

                return serverConnection.Address;
            }
        }

        public string URL
        {
            get
            {
                if(serverConnection is null)
                {
                    throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No server connection has been established."));
                }

                return serverConnection.URL;
            }
        }

        public Cybevel.Version Version
        {
            get
            {
                if (serverConnection is null)
                {
                    throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("No server connection has been established."));
                }

                return version;
            }
        }

        /// <summary>
        /// Unlike the other properties, IsConnected never throws and stays false until a Set call
        /// succeeds.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            private set
            {
                isConnected = value;
            }
        }

        public async Task SetServerAsync(IPAddress address)
        {
            //Back up previous connection properties.
            IXNS? oldConnection = this.serverConnection;
            // The old lists are saved so that a failure partway through can restore the cache that
            // matches the old connection.
            List<TestPlanRecord> oldTestPlans = this.testPlans;
            List<IStation> oldStations = this.stations;
            bool oldIsConnected = this.isConnected;

            try
            {
                // The new connection is stored before any server call succeeds, so during the
                // awaits below the getters already report the new server.
                serverConnection = serverFactory.CreateXNS(address);

                version = await serverConnection.GetServerVersionAsync();
                testPlans = await serverConnection.GetTestPlansAsync();
                // The station list from the server is copied into a new List<IStation> so it can
                // be exposed through the interface type.
                List<Station> stationsInternal = await serverConnection.GetStationsAsync();
                stations = new List<IStation>(stationsInternal);

                //Temporary fix for local station; waiting on server to fix listing.
                if(stations.Any() && stations[0].Name == "Local Station")
                {
                    // Only the first entry is checked. A station named "Local Station" at any
                    // other position stays in the list, and an empty list is left alone.
                    stations.RemoveAt(0);
                }
                
                IsConnected = true;

                // The message is sent only after the cache and IsConnected have been updated.
                messenger.Send(new ServerChangedMessage(serverConnection));
            }
            catch (Exception)
            {
                //Restore previous connection properties where necessary.
                serverConnection = oldConnection;
                // On failure, the test plans, stations and IsConnected are rolled back together
                // with the connection.
                testPlans = oldTestPlans;
                stations = oldStations;
                IsConnected = oldIsConnected;

                throw;
            }
        }

        /// <summary>
        /// Authenticates against the new server before changing any cached state, and returns the
        /// server's response to the caller.
        /// </summary>
        public async Task<XNSAuthenticationResponse> SetServerAndAuthenticateUserAsync(IPAddress address, NetworkCredential networkCredential)
        {
            //Back up previous connection properties.
            IXNS? oldConnection = this.serverConnection;
            List<TestPlanRecord> oldTestPlans = this.testPlans;
            List<IStation> oldStations = this.stations;
            bool oldIsConnected = this.isConnected;

            XNSAuthenticationResponse authenticationResponse;

            try
            {
                //Get a preliminary reference to the server so we can attempt to authenticate against it first.
                serverConnection = serverFactory.CreateXNS(address);
                // Authentication happens first, so an unauthenticated user never causes the
                // server's data to be fetched.
                authenticationResponse = await serverConnection.AuthenticateUserAsync(networkCredential);

                //Return early to preserve the previous connection (possibly null) if the authentication attempt fails.
                if (!authenticationResponse.Authenticated)
                {
                    // A rejected login is returned instead of thrown. Only the connection has
                    // changed at this point, so it is the only thing put back, and IsConnected and
                    // the cache keep their old values.
                    serverConnection = oldConnection;

                    return authenticationResponse;
                }

                //Grab server properties if we've authenticated against it successfully.
                version = await serverConnection.GetServerVersionAsync();
                // As in SetServerAsync, this runs only after a successful authentication.
                testPlans = await serverConnection.GetTestPlansAsync();
                List<Station> stationsInternal = await serverConnection.GetStationsAsync();
                stations = new List<IStation>(stationsInternal);

                //Temporary fix for local station; waiting on server to fix listing.
                if (stations.Any() && stations[0].Name == "Local Station")
                {
                    stations.RemoveAt(0);
                }

                IsConnected = true;

                messenger.Send(new ServerChangedMessage(serverConnection));
            }
            catch (Exception)
            {
                //Restore previous connection properties where necessary.
                serverConnection = oldConnection;
                testPlans = oldTestPlans;
                stations = oldStations;
                IsConnected = oldIsConnected;

                throw;
            }

            // This line is reached only on success, since a failed login has already returned and
            // an exception has already been rethrown.
            return authenticationResponse;
        }

        /// <summary>
        /// Requires a connection from an earlier successful Set call. It leaves IsConnected
        /// unchanged and sends ServerRefreshedMessage instead of ServerChangedMessage.
        /// </summary>
        public async Task RefreshAsync()
        {
            version = await serverConnection!.GetServerVersionAsync();
            testPlans = await serverConnection.GetTestPlansAsync();
            List<Station> stationsInternal = await serverConnection.GetStationsAsync();
            stations = new List<IStation>(stationsInternal);

            //Temporary fix for local station; waiting on server to fix listing.
            if (stations.Any() && stations[0].Name == "Local Station")
            {
                stations.RemoveAt(0);
            }

            messenger.Send(new ServerRefreshedMessage());
        }
        /// <summary>
        /// Starts the privilege call for every device at once. The returned task completes when all
        /// the calls finish and faults if any of them fails, and an empty sequence completes right
        /// away.
        /// </summary>
        public async Task AddDeviceResultsReportingPrivileges(IEnumerable<IDevice> devices)
        {
            await Task.WhenAll(devices.Select(
                async device =>
                {
                    await serverConnection!.AddDeviceResultsReportingPrivileges(device);
                }));
        }

        /// <summary>
        /// Returns an empty ResultsLabels when the test plan has no print label ID and no export
        /// label IDs, or when the serial number is an empty string. Only in other cases does it ask
        /// the server.
        /// </summary>
        public async Task<Cybevel.TestPlanAutomation.Labels.ResultsLabels> GetResultsLabelsAsync(string serialNumber, TestPlan testPlan)
        {
            //If the test plan has not associated any labels, skip label retrieval.
            //If we send any of the files to the print server when there is no template set, it'll cause the print server to throw.
            if (!testPlan.WizardData.PrintLabelID.HasValue &&
                testPlan.WizardData.ExportLabelID == null &&
                testPlan.WizardData.SecondExportLabelID == null)
            {
                return new Cybevel.TestPlanAutomation.Labels.ResultsLabels();
            }

            // Only an exact empty string is caught here, so a null serial number still goes on to
            // the server call.
            if (serialNumber == String.Empty)
            {
                return new Cybevel.TestPlanAutomation.Labels.ResultsLabels();
            }

            //Temporary -1 stand-in will pick whatever printer is default configured on the server.
            return await serverConnection!.GetResultsLabelsAsync(serialNumber, testPlan, -1, "", "");
        }

        /// <summary>
        /// This method and the forwarders below rely on a connection already existing, because they
        /// use serverConnection directly.
        /// </summary>
        public async Task<EDUTTestState> GetDUTTestStateAsync(string serialNumber)
        {
            return await serverConnection!.GetDUTTestStateAsync(serialNumber);
        }

        public async Task<Cybevel.TestPlanAutomation.Results.CombinedDUTResults> GetLatestResultsForDUTAsync(string serialNumber)
        {
            return await serverConnection!.GetLatestResultsForDUTAsync(serialNumber);
        }

        public async Task<XNSAuthenticationResponse> AuthenticateUserAsync(NetworkCredential networkCredential)
        {
            return await serverConnection!.AuthenticateUserAsync(networkCredential);
        }

        /// <summary>
        /// This overload takes a test plan record and fetches by its UUID, while the overload below
        /// takes the UUID directly.
        /// </summary>
        public Task<TestPlan> GetTestPlanAsync(TestPlanRecord testPlanRecord)
        {
            return serverConnection!.GetTestPlanAsync(testPlanRecord.UUID);
        }

        public Task<TestPlan> GetTestPlanAsync(string uuid)
        {
            return serverConnection!.GetTestPlanAsync(uuid);
        }
    }
}
