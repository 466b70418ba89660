using CableAssembly.Exceptions;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CableAssembly.Models
{
    /// <summary>
    /// A class used to access, coordinate, and control global operations.
    /// </summary>
    internal class OperationsCoordinator
    {
        private readonly TestStation testStation;
        private readonly StationsManager stationsManager;
        private readonly Server server;
        private readonly ICatalogProvider catalogProvider;
        private readonly ILogger<OperationsCoordinator> logger;
        private readonly ILoggingService loggingService;

        public OperationsCoordinator(Server server, 
            StationsManager stationsManager, 
            TestStation testStation, 
            ICatalogProvider catalogProvider,
            ILoggingService loggingService,
            ILogger<OperationsCoordinator> logger)
        {
            this.server = server;
            this.stationsManager = stationsManager;
            this.testStation = testStation;
            this.catalogProvider = catalogProvider;
            this.logger = logger;
            this.loggingService = loggingService;
        }

        public StationsManager StationsManager => stationsManager;
        public TestStation TestStation => testStation;

        /// <summary>
        /// Refreshes the server, the stations manager and the test station strictly in that order;
        /// an exception from any step stops the later ones.
        /// </summary>
        public async Task FullRefreshAsync()
        {
            await server.RefreshAsync(); //server must be refreshed before stations manager because server may fail to refresh and stop the process
            await stationsManager.RefreshAsync(); //stations manager must be refreshed before test station because test station may be updated if the stations manager finds different information
            await testStation.RefreshAsync();
        }

        /// <summary>
        /// Sets the current server and attempts to connect to it.
        /// </summary>
        /// <param name="address">The server IP address.</param>
        /// <param name="setStation">Set the server's first station as the test station.</param>
        /// <exception cref="ServerConnectionFailedException"></exception>
        /// <exception cref="StationInitializationFailedException"></exception>
        public async Task SetServerAsync(IPAddress address, bool setStation)
        {
            // A failure here is logged twice, once to the developer logger and once to the
            // localized logging service, then rethrown as ServerConnectionFailedException without
            // the inner exception.
            try
            {
                await server.SetServerAsync(address);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to connect to server: {serverIP}", address.ToString());
                loggingService.Log(ELogLevel.Error,
                    catalogProvider.CurrentCatalog.GetString("Failed to connect to server: {0}. Error: {1}", address.ToString(), ex.Message));
                throw new ServerConnectionFailedException(
                    catalogProvider.CurrentCatalog.GetString("Could not connect to server."));
            }

            // Stations are reloaded only after a successful connection, so the list reflects the
            // newly set server.
            stationsManager.UpdateStations();

            if (setStation)
            {
                // First() throws InvalidOperationException when the server has no stations; that
                // exception is not wrapped in StationInitializationFailedException.
                var station = stationsManager.Stations.First(); //should throw exception if no stations found
                try
                {
                    await testStation.SetStationAsync(station);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to initialize station {station}", station.Name);
                    loggingService.Log(ELogLevel.Error,
                        catalogProvider.CurrentCatalog.GetString("Failed to initialize station {0}. Error: {1}",
                        station.Name, ex.Message));
                    // The original exception is kept as the inner exception so the cause of the
                    // device failure is not lost.
                    throw new StationInitializationFailedException(
                        catalogProvider.CurrentCatalog.GetString("Failed to initialize station devices."), ex);
                }
            }
        }

        /// <summary>
        /// Connects to a specified server (configuration manager). Sets the current server to the one that was specified.
        /// If a user is passed, that user will be authenticated with XNS authentication manager.
        /// </summary>
        /// <param name="address">The IP address of the server.</param>
        /// <param name="networkCredential">The network credentials containing the username, password, ad domain.</param>
        /// <param name="setStation">Set the server's first station as the test station.</param>
        /// <exception cref="ServerConnectionFailedException"></exception>
        /// <exception cref="StationInitializationFailedException"></exception>
        public async Task<XNSAuthenticationResponse> SetServerAndAuthenticateUserAsync(IPAddress address, NetworkCredential networkCredential, bool setStation)
        {
            XNSAuthenticationResponse authenticationResponse;
            // An unauthenticated response returns early, before stations are updated or a station
            // is set, so the caller must check Authenticated before relying on station state.
            try
            {
                authenticationResponse = await server.SetServerAndAuthenticateUserAsync(address, networkCredential);
                if (!authenticationResponse.Authenticated)
                {
                    return authenticationResponse;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to connect to server: {serverIP}", address.ToString());
                loggingService.Log(ELogLevel.Error,
                    catalogProvider.CurrentCatalog.GetString("Failed to connect to server: {0}. Error: {1}", address.ToString(), ex.Message));

                throw new ServerConnectionFailedException(catalogProvider.CurrentCatalog.GetString("Could not connect to server."));
            }

            // Reached only when the user was authenticated; from here on the flow matches
            // SetServerAsync.
            stationsManager.UpdateStations();
            if (setStation)
            {
                // Throws InvalidOperationException when no stations exist, outside the try block
                // below.
                var station = stationsManager.Stations.First(); //should throw exception if no stations found
                try
                {
                    await testStation.SetStationAsync(station);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to initialize station {station}", station.Name);
                    loggingService.Log(ELogLevel.Error,
                        catalogProvider.CurrentCatalog.GetString("Failed to initialize station {0}. Error: {1}",
                            station.Name, ex.Message));
                    throw new StationInitializationFailedException(
                        catalogProvider.CurrentCatalog.GetString("Failed to initialize station devices."), ex);
                }
            }

            return authenticationResponse;
        }
    }
}
