/*
 * Presents a switch reached through an RLM as an IOSX that carries identity only. It holds the
 * serial number read from the wrapped ExternalDeviceSwitch at construction, the fixed name OSX,
 * and an address built from the RLM's serial number that marks the device as RLM-connected.
 * IsInitialized is fixed at true and Dispose releases nothing, since the instance holds no
 * connection of its own, only two strings.
 */
using Hardware.Generators.Attributes;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Modular;
using Cybevel.Hardware.Devices.Modular.Modules;
using Cybevel.Hardware.Devices.Modular.Modules.Switching;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using Cybevel;

namespace CableAssembly.Models.Hardware
{
    /// <summary>
    /// Represents an OSX that is connected to an RLM.
    /// This class is just an adapter for the ExternalDeviceSwitch.
    /// </summary>
    [GenerateSyncMethods]
    internal class RLMConnectedOSX : IOSX
    {
        /// <summary>
        /// Read only by Address and stored as given: an RLM serial of 1234 gives RLM-1234, and a
        /// null serial gives RLM- because interpolation turns null into an empty string.
        /// </summary>
        private readonly string rlmSerialNumber;

        /// <summary>
        /// Only the serial number is copied from osx; the switch object itself is not kept, so
        /// later changes on it are not reflected in this instance.
        /// </summary>
        public RLMConnectedOSX(ExternalDeviceSwitch osx, string rlmSerialNumber)
        {
            // A null osx throws NullReferenceException here, before the RLM serial is stored.
            SerialNumber = osx.SerialNumber;

            this.rlmSerialNumber = rlmSerialNumber;
        }

        #region IModuleController<ISwitchModule>

        public IReadOnlyList<ISwitchModule> Modules => throw new NotImplementedException();

        /// <summary>
        /// The non-generic IModuleController.Modules is implemented explicitly, as C# requires when
        /// two implemented interfaces declare a Modules property of different types on one class.
        /// </summary>
        IReadOnlyList<IModule> IModuleController.Modules => throw new NotImplementedException();

        public int NumberOfModules => throw new NotImplementedException();

        #endregion IModuleController<ISwitchModule>

        #region ICybevelDevice

        /// <summary>
        /// A constant, so every instance reports the same name whatever switch it wraps.
        /// </summary>
        public string Name => "OSX";

        public EOSXModel Model => throw new NotImplementedException();

        /// <summary>
        /// Assigned only in the constructor from the wrapped switch.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Qualified with the Cybevel namespace because the using System and using Cybevel
        /// directives would otherwise make the bare name Version ambiguous.
        /// </summary>
        public Cybevel.Version FirmwareVersion => throw new NotImplementedException();

        /// <summary>
        /// This address can be used to determine what devices are RLM-connected.
        /// </summary>
        public string Address => $"RLM-{rlmSerialNumber}";

        /// <summary>
        /// Reported as true on every call, because nothing in this class tracks an initialization
        /// state.
        /// </summary>
        public bool IsInitialized => true;

        public ETimeout GetTimeout()
        {
            throw new NotImplementedException();
        }

        public void SetTimeout(ETimeout timeout)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task ChangeAllModuleChannelsAsync(int channel, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task ChangeChannelAsync(int channel, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public Task ChangeCommonAsync(int common, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task ChangeModuleChannelAsync(int moduleIndex, int channel, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task ChangeModuleCommonAsync(int moduleIndex, int common, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Empty because the class owns no handles or connections; calling it any number of times
        /// has no effect.
        /// </summary>
        public void Dispose()
        {
        }

        [GenerateSyncMethod]
        public Task EnableDHCPAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetChannelAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetCommonAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<IPAddress> GetGatewayAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<string> GetHostnameAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<EInteractionMode> GetInteractionModeAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<IPAddress> GetIPAddressAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetModuleChannelAsync(int moduleIndex, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetModuleCommonAsync(int moduleIndex, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetSelectedModuleAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<int> GetSubnetPrefixLengthAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task InitializeAsync()
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<bool> PingAsync()
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<string> QueryAsync(string command, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task<string> ReadAsync(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task RefreshAsync()
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task ResetAsync()
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetGatewayAsync(IPAddress address, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetHostnameAsync(string hostname, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetInteractionModeAsync(EInteractionMode interactionMode, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetIPAddressAsync(IPAddress address, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetSelectedModuleAsync(int moduleIndex, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task SetSubnetPrefixLengthAsync(int prefixLength, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public void Uninitialize()
        {
            throw new NotImplementedException();
        }

        [GenerateSyncMethod]
        public Task WriteAsync(string command, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public void ChangeAllModuleChannels(int channel)
        {
            throw new NotImplementedException();
        }

        public void ChangeChannel(int channel)
        {
            throw new NotImplementedException();
        }

        public void ChangeModuleChannel(int moduleIndex, int channel)
        {
            throw new NotImplementedException();
        }

        public void ChangeModuleCommon(int moduleIndex, int common)
        {
            throw new NotImplementedException();
        }

        public void EnableDHCP()
        {
            throw new NotImplementedException();
        }

        public int GetChannel()
        {
            throw new NotImplementedException();
        }

        public int GetCommon()
        {
            throw new NotImplementedException();
        }

        public IPAddress GetGateway()
        {
            throw new NotImplementedException();
        }

        public string GetHostname()
        {
            throw new NotImplementedException();
        }

        public EInteractionMode GetInteractionMode()
        {
            throw new NotImplementedException();
        }

        public IPAddress GetIPAddress()
        {
            throw new NotImplementedException();
        }

        public int GetModuleChannel(int moduleIndex)
        {
            throw new NotImplementedException();
        }

        public int GetModuleCommon(int moduleIndex)
        {
            throw new NotImplementedException();
        }

        public int GetSelectedModule()
        {
            throw new NotImplementedException();
        }

        public int GetSubnetPrefixLength()
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            throw new NotImplementedException();
        }

        public bool Ping()
        {
            throw new NotImplementedException();
        }

        public string Query(string command)
        {
            throw new NotImplementedException();
        }

        public string Read()
        {
            throw new NotImplementedException();
        }

        public void Refresh()
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
            throw new NotImplementedException();
        }

        public void SetGateway(IPAddress address)
        {
            throw new NotImplementedException();
        }

        public void SetHostname(string hostname)
        {
            throw new NotImplementedException();
        }

        public void SetInteractionMode(EInteractionMode interactionMode)
        {
            throw new NotImplementedException();
        }

        public void SetIPAddress(IPAddress address)
        {
            throw new NotImplementedException();
        }

        public void SetSelectedModule(int moduleIndex)
        {
            throw new NotImplementedException();
        }

        public void SetSubnetPrefixLength(int prefixLength)
        {
            throw new NotImplementedException();
        }

        public void Write(string command)
        {
            throw new NotImplementedException();
        }

        #endregion ICybevelDevice
    }
}
