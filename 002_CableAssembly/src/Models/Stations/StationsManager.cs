using CableAssembly.Messages;
using CableAssembly.Models.Hardware;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.Hardware.Converters;
using Cybevel.Hardware.Services;
using Cybevel.TestPlanAutomation.Stations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CableAssembly.Models.Stations
{
    /// <summary>
    /// Manages the local and server <see cref="ICableAssemblyStation"/>s
    /// </summary>
    internal class StationsManager
    {
        /// <summary>
        /// Gets the local station
        /// </summary>
        private LocalStation localStation;
        /// <summary>
        /// Gets the server
        /// </summary>
        private readonly Server server;
        /// <summary>
        /// Gets the station factory
        /// </summary>
        private readonly StationFactory stationFactory;
        /// <summary>
        /// Gets the printer resolver
        /// </summary>
        private readonly PrinterResolver printerResolver;
        /// <summary>
        /// Gets the RDP factory
        /// </summary>
        private readonly IRDPFactory rdpFactory;
        /// <summary>
        /// Gets the RD-SP camera validator
        /// </summary>
        private readonly RDSPCameraValidator rdspCameraValidator;
        /// <summary>
        /// The hardware detection service
        /// </summary>
        private readonly IHardwareDetectionService hardwareDetectionService;
        /// <summary>
        /// Gets the catalog provider
        /// </summary>
        private readonly ICatalogProvider catalogProvider;
        /// <summary>
        /// Gets the messenger
        /// </summary>
        private readonly IMessenger messenger;
        /// <summary>
        /// Gets the logging service
        /// </summary>
        private readonly ILoggingService loggingService;
        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<StationsManager> logger;

        /// <summary>
        /// The available stations
        /// </summary>
        private List<ICableAssemblyStation> stations;
        /// <summary>
        /// Gets an enumeration of the available local and server stations
        /// </summary>
        public IReadOnlyList<ICableAssemblyStation> Stations => stations;
        /// <summary>
        /// Gets the fiber type to string converter
        /// </summary>
        private readonly FiberTypeToStringConverter fiberTypeToStringConverter;
        /// <summary>
        /// Gets the current RD-P/RD-SP for the single mode and multimode fiber type
        /// </summary>
        private readonly Dictionary<EFiberType, CompositeDeviceRecord?> rdps = new Dictionary<EFiberType, CompositeDeviceRecord?>()
        {
            {EFiberType.SingleMode, null },
            {EFiberType.Multimode, null }
        };

        /// <summary>
        /// Gets whether devices can be detected for the local station
        /// </summary>
        public bool CanDetectLocalStationDevices => hardwareDetectionService.CanDetectUSBDevices;

        /// <summary>
        /// Initializes a new instance of the <see cref="StationsManager"/> class
        /// </summary>
        /// <param name="stationFactory">The station factory</param>
        /// <param name="server">The server</param>
        /// <param name="printerResolver">The printer resolver</param>
        /// <param name="rdpFactory">The factory that creates RD-P/RD-SPs</param>
        /// <param name="rdspCameraValidator">Validates that RD-SPs can grab frames from every camera</param>
        /// <param name="hardwareDetectionService"> The hardware detection service</param>
        /// <param name="fiberTypeToStringConverter">Converts fiber types to strings</param>
        /// <param name="catalogProvider">The catalog provider</param>
        /// <param name="messenger">The messenger</param>
        /// <param name="loggingService">The logging service</param>
        /// <param name="logger">The logger</param>
        public StationsManager(
            StationFactory stationFactory,
            Server server,
            PrinterResolver printerResolver,
            IRDPFactory rdpFactory,
            RDSPCameraValidator rdspCameraValidator,
            IHardwareDetectionService hardwareDetectionService,
            FiberTypeToStringConverter fiberTypeToStringConverter,
            ICatalogProvider catalogProvider,
            IMessenger messenger,
            ILoggingService loggingService,
            ILogger<StationsManager> logger)
        {
            this.server = server;
            this.stationFactory = stationFactory;
            this.hardwareDetectionService = hardwareDetectionService;
            this.catalogProvider = catalogProvider;
            this.messenger = messenger;
            this.loggingService = loggingService;
            this.logger = logger;
            this.rdpFactory = rdpFactory;
            this.rdspCameraValidator = rdspCameraValidator;
            this.fiberTypeToStringConverter = fiberTypeToStringConverter;
            this.printerResolver = printerResolver;

            stations = new List<ICableAssemblyStation>();
        }

        /// <summary>
        /// Refreshes the <see cref="Server"/> and local devices
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task RefreshAsync()
        {
            // VISA is checked before detection, and detection happens before the station list is
            // rebuilt, so the stations sent out reflect the current hardware.
            hardwareDetectionService.CheckForVISA();

            // RefreshLocalDevicesAsync uses localStation, so SetupLocalStation must have run
            // before this is called.
            await RefreshLocalDevicesAsync(false);

            UpdateStations();
        }

        /// <summary>
        /// Removes the connected <see cref="IOSX"/>s from the station
        /// </summary>
        public void RemoveConnectedDevicesFromStation(ICableAssemblyStation currentStation)
        {
            // ToList takes a snapshot first, because the loop removes items from the same
            // collection it reads.
            foreach (IOSX connectedOSX in currentStation.Devices.OfType<IOSX>().ToList())
            {
                connectedOSX.Dispose();
                currentStation.Devices.Remove(connectedOSX);
            }
        }

        /// <summary>
        /// Adds <see cref="RLMConnectedOSX"/>s to the station
        /// </summary>
        public void AddConnectedDevicesToStation(ICableAssemblyStation currentStation)
        {
            // Each external-device switch on an initialized RLM that is not an RD-P becomes its
            // own RLMConnectedOSX, tagged with the serial number of the RLM that owns it.
            List<RLMConnectedOSX> connectedOSXs = currentStation.Devices
                .Where(device => device is IRLM && device is not IRDP && device.IsInitialized)
                .SelectMany(detectedRLM => ((IRLM)detectedRLM).Switches
                .Where(rlmSwitch => rlmSwitch is ExternalDeviceSwitch)
                .Select(externalDeviceSwitch => new RLMConnectedOSX((ExternalDeviceSwitch)externalDeviceSwitch, detectedRLM.SerialNumber)))
                .ToList();

            currentStation.Devices.AddRange(connectedOSXs);
        }

        /// <summary>
        /// Removes the station's current <see cref="IRDP"/>s
        /// </summary>
        public void RemoveCompositeDevicesFromStation(ICableAssemblyStation currentStation)
        {
            // This iterates a snapshot so the list can be changed. Only initialized RD-Ps are
            // uninitialized before they are removed.
            foreach (IRDP rdp in currentStation.Devices.OfType<IRDP>().ToList())
            {
                if (rdp.IsInitialized)
                {
                    rdp.Uninitialize(false);
                }

                currentStation.Devices.Remove(rdp);
            }
        }

        /// <summary>
        /// Updates the station and attempts to create a <see cref="IRDP"/> from devices consisting of <see cref="IPTM"/>s or <see cref="IRLM"/>s that meet the hardware requirements
        /// </summary>
        /// <param name="currentStation">The station to update</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task AddCompositeDevicesToStationAsync(ICableAssemblyStation currentStation)
        {
            List<object> loggerMessageArgs = new List<object>();

            // The previous records are read before the rebuild, because the loop below overwrites
            // the dictionary entries.
            CompositeDeviceRecord? previousSingleModeRDP = rdps[EFiberType.SingleMode];
            CompositeDeviceRecord? previousMultimodeRDP = rdps[EFiberType.Multimode];

            // All current RD-Ps are disposed and removed before being rebuilt, so the candidate
            // search never sees a stale composite device. The loop runs backwards so removing an
            // item does not shift the indices still to be visited.
            for (int index = currentStation.Devices.Count - 1; index >= 0; index--)
            {
                if (currentStation.Devices[index] is IRDP rdp)
                {
                    rdp.Dispose(false);
                    currentStation.Devices.RemoveAt(index);
                }
            }

            IReadOnlyList<CameraRecord> cameras = rdpFactory.GetCameras();

            // With no cameras, no RD-P is created and the old RD-Ps stay removed. The records in
            // the dictionary keep their previous values, because nothing below this check runs.
            if (cameras.Count > 0)
            {
                logger.LogInformation("Attempting to create {rdpType} RD-P/RD-SP:", fiberTypeToStringConverter.Convert(EFiberType.SingleMode, false, false));
                loggingService.Log(ELogLevel.Info, fiberTypeToStringConverter.Convert(EFiberType.SingleMode, true, true) + ":");
                // Single mode is tried before multimode, and each attempt adds its RD-P to the
                // same device list. The PTM check leaves out devices that are already IRDPs, and
                // the RLM check applies a fiber type, so the second pass does not build on the
                // RD-P made by the first.
                IRDP? singleModeRDP = await TryCreatingRDPFromDevicesList(currentStation.Devices, cameras, EFiberType.SingleMode, previousSingleModeRDP);

                // The record of the previous RD-P is replaced, or cleared to null, after every
                // attempt. The next call then uses it to prefer the same subdevice again.
                rdps[EFiberType.SingleMode] = singleModeRDP is null ? null : new CompositeDeviceRecord(singleModeRDP);

                logger.LogInformation("Attempting to create {rdpType} RD-P/RD-SP:", fiberTypeToStringConverter.Convert(EFiberType.Multimode, false, false));
                loggingService.Log(ELogLevel.Info, fiberTypeToStringConverter.Convert(EFiberType.Multimode, true, true) + ":");
                IRDP? multimodeRDP = await TryCreatingRDPFromDevicesList(currentStation.Devices, cameras, EFiberType.Multimode, previousMultimodeRDP);

                rdps[EFiberType.Multimode] = multimodeRDP is null ? null : new CompositeDeviceRecord(multimodeRDP);

                if (singleModeRDP is null && multimodeRDP is null)
                {
                    // This uses the same filter as AddConnectedDevicesToStation, initialized RLMs
                    // that are not RD-Ps, so the report lists exactly the RLMs that were
                    // candidates. PTMs are not evaluated here.
                    List<HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason>> requirementsEvaluationResults = currentStation.Devices.Where(device => device is IRLM && device is not IRDP && device.IsInitialized)
                        .Select(device => rdpFactory.CheckIfRLMMeetsHardwareRequirementsWithDetails((IRLM)device, cameras))
                        .ToList();

                    string loggerMessage = "The system has a camera but no RLMs or PTMs meet the hardware requirements for RD-P/RD-SP creation.";
                    string errorMessage = "The system has a camera but no RLMs or PTMs meet the hardware requirements for RD-P/RD-SP creation.";

                    // With no candidate RLMs the text is built, but nothing is logged or sent.
                    // Only the branch that has RLMs reports the problem.
                    if (requirementsEvaluationResults.Count == 0)
                    {
                        loggerMessage += Environment.NewLine + "The system has a camera but no RLMs or PTMs are connected.";
                        errorMessage += Environment.NewLine + "The system has a camera but no RLMs or PTMs are connected.";
                    }
                    else
                    {
                        loggerMessage += Environment.NewLine + "The following RLMs do not meet the hardware requirements for RD-P/RD-SP creation:";
                        errorMessage += Environment.NewLine + "The following RLMs do not meet the hardware requirements for RD-P/RD-SP creation:";
                        foreach (HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason> requirementsEvaluationResult in requirementsEvaluationResults)
                        {
                            // The "{rlm}" placeholders match, in order, the arguments collected in
                            // loggerMessageArgs for the structured logger. The errorMessage text
                            // gets the same names written out directly.
                            loggerMessage += Environment.NewLine + "{rlm}:";
                            loggerMessageArgs.Add($"{requirementsEvaluationResult.Device.Name}-{requirementsEvaluationResult.Device.SerialNumber}");
                            errorMessage += Environment.NewLine + $"{requirementsEvaluationResult.Device.Name}-{requirementsEvaluationResult.Device.SerialNumber}:";
                            foreach (HardwareRequirementFailure<ERDPRequirementFailureReason> requirementFailure in requirementsEvaluationResult.RequirementFailures)
                            {
                                loggerMessage += Environment.NewLine + "    " + requirementFailure.Message;
                                errorMessage += Environment.NewLine + "    " + requirementFailure.Message;
                            }
                        }

                        logger.LogWarning(loggerMessage, loggerMessageArgs.ToArray());
                        loggingService.Log(ELogLevel.Warn, errorMessage);
                        messenger.Send(new RDPMissingCybevelHardwareMessage(requirementsEvaluationResults));
                    }
                }
                else
                {
                    List<IRLM> rdspDetectors = new();

                    if (singleModeRDP is not null)
                    {
                        // Subdevices[0] is treated as the meter the RD-P was built from. It is
                        // checked as an RD-SP detector only when that meter is an IRLM, so RD-Ps
                        // built from a PTM are left out of the camera check.
                        IRLM? rdspDetector = singleModeRDP.Subdevices[0] as IRLM;
                        if (rdspDetector is not null)
                        {
                            rdspDetectors.Add(rdspDetector);
                        }
                    }

                    if (multimodeRDP is not null)
                    {
                        IRLM? rdspDetector = multimodeRDP.Subdevices[0] as IRLM;
                        if (rdspDetector is not null)
                        {
                            rdspDetectors.Add(rdspDetector);
                        }
                    }

                    // Every camera must be associated with one of the RD-SP detectors found above.
                    // Otherwise a configuration error is reported, though the RD-Ps created here
                    // are kept.
                    SystemHardwareRequirementsEvaluationResult<ERDSPSystemHardwareRequirementsFailureReason> rdspCameraRequirementFailure = rdspCameraValidator.CheckIfAllCamerasAssociatedWithRDSPDetectors(rdspDetectors, cameras);
                    if (!rdspCameraRequirementFailure.SystemMeetsRequirements)
                    {
                        string loggerMessage = "The system has cameras that are not associated with any RD-SP detector.";
                        string errorMessage = "The system has cameras that are not associated with any RD-SP detector.";
                        foreach (HardwareRequirementFailure<ERDSPSystemHardwareRequirementsFailureReason> requirementFailure in rdspCameraRequirementFailure.RequirementFailures)
                        {
                            loggerMessage += Environment.NewLine + requirementFailure.Message;
                            errorMessage += Environment.NewLine + requirementFailure.Message;
                        }

                        logger.LogWarning(loggerMessage);
                        loggingService.Log(ELogLevel.Warn, errorMessage);
                        messenger.Send(new SystemConfigurationErrorMessage(rdspCameraRequirementFailure));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the station's <see cref="IDevice"/>s with updated devices
        /// </summary>
        /// <param name="station">The station to update</param>
        /// <param name="updatedDevices">The updated devices</param>
        public void UpdateStationDevices(ICableAssemblyStation station, IEnumerable<IDevice> updatedDevices)
        {
            List<IDevice> stationDevices = station.Devices.ToList();
            // Only RLMs and PTMs are kept from the detection results. Other detected device types
            // never reach the station, and any existing device whose serial number is not among
            // these is removed below.
            updatedDevices = updatedDevices.Where(device => device is IRLM || device is IPTM).ToList();

            foreach (IDevice device in updatedDevices)
            {
                // Devices are matched by serial number, so a device detected again keeps its
                // existing instance in the station rather than being replaced.
                if (!station.Devices.Any(existingDevice => existingDevice.SerialNumber == device.SerialNumber))
                {
                    stationDevices.Add(device);
                    logger.LogInformation("Added new device: {device}", $"{device.Name}-{device.SerialNumber}");
                }
            }

            // Any station device whose serial number is not in the filtered update is disposed and
            // dropped. This includes RD-Ps and RLM-connected OSXs, so a refresh also removes
            // composite and connected devices.
            for (int index = stationDevices.Count - 1; index >= 0; index--)
            {
                if (!updatedDevices.Any(existingDevice => existingDevice.SerialNumber == stationDevices[index].SerialNumber))
                {
                    logger.LogInformation("Device no longer detected: {device}", $"{stationDevices[index].Name}-{stationDevices[index].SerialNumber}");
                    stationDevices[index].Dispose();
                    stationDevices.Remove(stationDevices[index]);
                }
            }

            // The station gets the rebuilt list in one call rather than being changed item by
            // item.
            station.SetDevices(stationDevices);
        }
        /// <summary>
        /// Refreshes the hardware connected to the local station
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        private async Task RefreshLocalDevicesAsync(bool updateDevices)
        {
            logger.LogInformation("Refreshing local devices.");

            List<IDevice> devices;

            // When USB detection is not possible, an empty list is passed on, which removes every
            // device from the local station.
            if (CanDetectLocalStationDevices)
            {
                devices = await hardwareDetectionService.DetectHardwareAsync(EConnectionTypesToDetect.All);
            }
            else
            {
                devices = new List<IDevice>();
            }

            UpdateStationDevices(localStation, devices);
        }

        /// <summary>
        /// Sets the <see cref="LocalStation"/> to a new <see cref="LocalStation"/>
        /// </summary>
        /// <param name="printerName">The printer name</param>
        /// <param name="exportLocation">The exporter location</param>
        /// <param name="secondExportLocation">The second exporter</param>
        public void SetupLocalStation(string printerName, string exportLocation, string secondExportLocation)
        {
            localStation = stationFactory.CreateLocalStation();
            // The printer, exporter and second exporter are set on the new station right away,
            // because the old local station is replaced along with its settings.
            localStation.SetPrinter(printerResolver.ResolvePrinterByName(printerName));
            localStation.SetExporter(exportLocation);
            localStation.SetSecondExporter(secondExportLocation);
        }

        /// <summary>
        /// Updates the local and server stations
        /// </summary>
        public void UpdateStations()
        {
            // The local station is always listed first. Server stations are added only while the
            // server is connected, and a new wrapper is created for each one on every update.
            stations = new List<ICableAssemblyStation>() { localStation };

            if (server.IsConnected)
            {
                // This cast assumes every server station is a Station.
                stations = stations.Concat(server.Stations.Select(station => stationFactory.CreateServerStation((Station)station, server.Address))).ToList();
            }

            messenger.Send(new StationsUpdatedMessage(Stations));
        }

        /// <summary>
        /// Creates and initializes a new <see cref="IRDP"/> from the specified <see cref="IDevice"/> and adds it to the list of <see cref="IDevice"/>s
        /// </summary>
        /// <param name="devices">The adding <see cref="IDevice"/></param>
        /// <param name="rdpDevice">The <see cref="IDevice"/> to generate the <see cref="IRDP"/> from</param>
        /// <param name="cameras">The cameras</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        private async Task<IRDP> CreateAndInitializeRDP(List<IDevice> devices, IDevice rdpDevice, IReadOnlyList<CameraRecord> cameras)
        {
            IRDP rdp;

            if (rdpDevice is IRLM rlm)
            {
                rdp = rdpFactory.CreateRDP(rlm, cameras);
            }
            else if (rdpDevice is IPTM ptm)
            {
                rdp = rdpFactory.CreateRDP(ptm, cameras);
            }
            else
            {
                // Only RLMs and PTMs can become RD-Ps. The selection in
                // TryCreatingRDPFromDevicesList never passes any other type.
                throw new NotImplementedException($"RD-P/RD-SP creation from {rdpDevice.Name} not supported.");
            }

            // The RD-P is added to the device list only after it initializes successfully. If
            // initialization throws, the list is left unchanged.
            await rdp.InitializeAsync();

            devices.Add(rdp);

            return rdp;
        }

        /// <summary>
        /// Check if the device is an <see cref="IRLM"/> and meets the hardware requirements.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="cameras">The camera cneck against</param>
        /// <param name="fiberType">The fiber type</param>
        /// <returns><see langword="true"/> if device is an <see cref="IRLM"/> and meets the hardware requirements, <see langword="false"/> otherwise</returns>
        private bool DeviceIsRLMAndMeetsHardwareRequirements(IDevice device, IReadOnlyList<CameraRecord> cameras, EFiberType fiberType)
            => device is IRLM rlm && device.IsInitialized && rlm.Fiber.FiberType == fiberType && rdpFactory.CheckIfRLMMeetsHardwareRequirements(rlm, cameras);

        /// <summary>
        /// Check if the device is an <see cref="IPTM"/> and meets the hardware requirements.
        /// </summary>
        /// <param name="device">The device to check</param>
        /// <param name="cameras">The camera cneck against</param>
        /// <returns><see langword="true"/> if device is an <see cref="IPTM"/> and meets the hardware requirements, <see langword="false"/> otherwise</returns>
        private bool DeviceIsPTMAndMeetsHardwareRequirements(IDevice device, IReadOnlyList<CameraRecord> cameras)
            => device is IPTM ptm and not IRDP && device.IsInitialized;

        /// <summary>
        /// Check if the device is an existed rd-p.
        /// </summary>
        /// <param name="device">The device to check</param>
        /// <param name="existingRDP">The existing rdp to check against</param>
        /// <returns><see langword="true"/> if the device is an existed rd-p, <see langword="false"/> otherwise</returns>
        private bool DeviceIsExistedRDPDevice(IDevice device, CompositeDeviceRecord? existingRDP)
            => existingRDP is not null && existingRDP.SubdeviceSerialNumber == device.SerialNumber;

        /// <summary>
        /// Attempts to create an <see cref="IRDP"/> from a the set of <see cref="IRLM"/>s or <see cref="IPTM"/>s by hardware priority if none are specified.
        /// </summary>
        /// <param name="devices">The adding <see cref="IDevice"/></param>
        /// <param name="cameras">The camera to create the RD-P with</param>
        /// <param name="fiberType">The fiber type of the RD-P to create</param>
        /// <returns>The <see cref="IRDP"/></returns>
        private async Task<IRDP?> TryCreatingRDPFromDevicesList(List<IDevice> devices, IReadOnlyList<CameraRecord> cameras, EFiberType fiberType, CompositeDeviceRecord? existingRDP)
        {
            // Device choice runs in a fixed order: a qualifying RLM of this fiber type that was
            // the subdevice of the previous RD-P for this fiber type, then any qualifying RLM of
            // that type, then a qualifying PTM that was the previous subdevice, then any
            // qualifying PTM. An RLM therefore always wins over a PTM, even when the previous RD-P
            // was built from a PTM.
            IDevice? rdpDevice = devices.FirstOrDefault(device => DeviceIsRLMAndMeetsHardwareRequirements(device, cameras, fiberType) && DeviceIsExistedRDPDevice(device, existingRDP));

            rdpDevice = rdpDevice ??
                        devices.FirstOrDefault(device => DeviceIsRLMAndMeetsHardwareRequirements(device, cameras, fiberType));

            rdpDevice = rdpDevice ??
                        devices.FirstOrDefault(device => DeviceIsPTMAndMeetsHardwareRequirements(device, cameras) && DeviceIsExistedRDPDevice(device, existingRDP));

            rdpDevice = rdpDevice ??
                        devices.FirstOrDefault(device => DeviceIsPTMAndMeetsHardwareRequirements(device, cameras));

            // This branch covers only the case where the previous RD-P came from a PTM and an RLM
            // now takes its place; the case below logs why the previous subdevice was not chosen
            // again.
            if (existingRDP is not null && rdpDevice is not null && existingRDP.SubdeviceType == ESubdeviceType.PTM && rdpDevice is IRLM)
            {
                logger.LogInformation("Did not recreate existing {rdp} from PTM. {rdp} creation from RLM is prioritized: {ptm}.", existingRDP.Name, $"{existingRDP.SubdeviceName}-{existingRDP.SubdeviceSerialNumber}");
                loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Did not recreate existing {0} from PTM. {0} creation from RLM is prioritized: {1}-{2}.", existingRDP.Name, existingRDP.SubdeviceName, existingRDP.SubdeviceSerialNumber));
            }
            else if (existingRDP is not null)
            {
                // The message depends on whether the previous subdevice is still in the list, so
                // it tells apart a device that no longer meets the requirements from one that is
                // gone.
                if (rdpDevice is null || (rdpDevice is not null && rdpDevice.SerialNumber != existingRDP.SubdeviceSerialNumber))
                {
                    if (devices.FirstOrDefault(device => device.SerialNumber == existingRDP.SubdeviceSerialNumber) is not null)
                    {
                        logger.LogError("Could not recreate existing {rdp} from {device}. Device no longer meets requirements.", existingRDP.Name, $"{existingRDP.SubdeviceName}-{existingRDP.SubdeviceSerialNumber}");
                        loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not recreate existing {0} from {1}. Device no longer meets requirements: {2}.", existingRDP.Name, existingRDP.SubdeviceName, existingRDP.SubdeviceSerialNumber));
                    }
                    else
                    {
                        logger.LogInformation("Could not recreate existing {rdp} from {device}. Device no longer found.", existingRDP.Name, $"{existingRDP.SubdeviceName}-{existingRDP.SubdeviceSerialNumber}");
                        loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Could not recreate existing {0} from {1}. Device no longer found: {2}.", existingRDP.Name, existingRDP.SubdeviceName, existingRDP.SubdeviceSerialNumber));
                    }
                }
            }

            // An exception from creating or initializing the RD-P is logged and then falls through
            // to the "no device meets requirements" message, so the caller gets null either way
            // and cannot tell the two outcomes apart.
            if (rdpDevice is not null)
            {
                try
                {
                    IRDP createdRDP = await CreateAndInitializeRDP(devices, rdpDevice, cameras);

                    // The log says "Recreated" only when the chosen device has the serial number
                    // of the previous subdevice; any other choice is logged as new.
                    if (existingRDP is not null && rdpDevice.SerialNumber == existingRDP.SubdeviceSerialNumber)
                    {
                        logger.LogInformation("Recreated {rdp} using {device}.", createdRDP.Name, $"{rdpDevice.Name}-{rdpDevice.SerialNumber}");
                        loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Recreated {0} using {1}-{2}.", createdRDP.Name, rdpDevice.Name, rdpDevice.SerialNumber));
                    }
                    else
                    {
                        logger.LogInformation("Created new {rdp} using {device}.", createdRDP.Name, $"{rdpDevice.Name}-{rdpDevice.SerialNumber}");
                        loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Created new {0} using {1}-{2}.", createdRDP.Name, rdpDevice.Name, rdpDevice.SerialNumber));
                    }

                    return createdRDP;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to create RD-P/RD-SP.");
                    loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to create RD-P/RD-SP: {0}", ex.Message));
                }
            }

            // This line is reached when no device qualified and also after a failed creation.
            logger.LogInformation("Could not create RD-P/RD-SP. No device meets hardware requirements for an RD-P/RD-SP.");
            loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Could not create RD-P/RD-SP. No device meets hardware requirements for an RD-P/RD-SP."));
            return null;
        }
    }
}
