/*
 * Holds the station the host PC currently works with and keeps it in step with the stations
 * manager. Selecting a station disposes the previous one, refreshes the manager, then looks the
 * station up again by server and ID. When it is found, its devices are replaced and initialized in
 * parallel and its peripherals copied; when it is not found, the selection is cleared. Each
 * refresh announces the result with a StationChangedMessage, and device updates also send a
 * DevicesChangedMessage. For local stations, initialized devices are then given result reporting
 * privileges on the server.
 */
using CableAssembly.Messages;
using CableAssembly.Models.Hardware;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CableAssembly.Models.Testing
{
    /// <summary>
    /// Entity representing the host PC of the application.
    /// </summary>
    internal class TestStation
    {
        private readonly Server server;
        private readonly StationsManager stationsManager;
        private readonly IHardwareDetectionService hardwareDetectionService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<TestStation> logger;
        private readonly IMessenger messenger;
        private readonly ICatalogProvider catalogProvider;

        public TestStation(Server server, StationsManager stationsManager, ICatalogProvider catalogProvider, IHardwareDetectionService hardwareDetectionService,
            ILoggingService loggingService, ILogger<TestStation> logger, IMessenger messenger)
        {
            this.server = server;
            this.stationsManager = stationsManager;
            this.hardwareDetectionService = hardwareDetectionService;
            this.loggingService = loggingService;
            this.logger = logger;
            this.catalogProvider = catalogProvider;
            this.messenger = messenger;
        }

        public ICableAssemblyStation Station { get; private set; }

        public async Task SetStationAsync(ICableAssemblyStation station)
        {
            // The old station is disposed first, before the manager is refreshed and the new
            // station is looked up.
            Station?.Dispose();
            Station = station;
            await stationsManager.RefreshAsync();
            await RefreshAsync();
        }

        /// <summary>
        /// Updates the <see cref="Station"/> and <see cref="Station.Devices"/> to have the most current information in regards
        /// to the <see cref="Station"/>.
        /// </summary>
        public async Task RefreshAsync()
        {
            if (Station != null)
            {
                // A local station has a null Server and ID -1, so it matches only a managed
                // station with that same pair.
                ICableAssemblyStation newStation = stationsManager.Stations.FirstOrDefault(station => station.Server == Station.Server && station.ID == Station.ID);
                if (newStation != null)
                {
                    await UpdateDevices(newStation.Devices);
                    Station.SetPeripherals(newStation.Peripherals);
                    messenger.Send(new StationChangedMessage(Station));
                }
                else
                {
                    // The message is still sent, carrying null, so listeners learn that no station
                    // is selected.
                    Station = null;
                    messenger.Send(new StationChangedMessage(Station));
                }
            }
        }

        /// <summary>
        /// Updates the devices in the station. Removes any devices associated with the current station and adds the devices
        /// from the updated devices.
        /// </summary>
        private async Task UpdateDevices(IEnumerable<IDevice> updatedDevices)
        {
            // Connected and composite devices are detached before the device list is replaced.
            // They are re-added only after every device has finished its initialization attempt.
            stationsManager.RemoveConnectedDevicesFromStation(Station);
            stationsManager.RemoveCompositeDevicesFromStation(Station);
            stationsManager.UpdateStationDevices(Station, updatedDevices);
            await Task.WhenAll(Station.Devices.Select(device => Task.Run(async () =>
            {
                try
                {
                    await device.InitializeAsync();
                    logger.LogInformation("Initialized {device}- Firmware Version: {firmwareVersion} Address: {address}", device.Name + "-" + device.SerialNumber, device.FirmwareVersion, device.Address);
                }
                catch (Exception ex)
                {
                    // A failure is logged and swallowed, so one faulty device does not stop the
                    // others or the rest of the update.
                    logger.LogError(ex, "Failed to initialize device: {device}", device.Name + "-" + device.SerialNumber);
                    loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to initialize device: {0}-{1} Details: {2}",
                    device.Name, device.SerialNumber, ex.Message));
                }
            })));
            stationsManager.AddConnectedDevicesToStation(Station);
            await stationsManager.AddCompositeDevicesToStationAsync(Station);
            messenger.Send(new DevicesChangedMessage());

            if (Station is LocalStation)
            {
                // Devices that are not initialized, and RLMConnectedOSX devices, are left out of
                // the privileges request.
                await server.AddDeviceResultsReportingPrivileges(Station.Devices.Where(device => device is not RLMConnectedOSX && device.IsInitialized));
            }
        }
    }
}
