// Stand-in for Cybevel.Hardware.Devices.General.CybevelDevice of the maker's instrument library.
using System.Net;

namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Base of the concrete instruments: holds their identity and leaves the commands to them.
    /// </summary>
    public abstract class CybevelDevice : IDevice
    {
        protected CybevelDevice(string name, string serialNumber, string address, Version firmwareVersion)
        {
            Name = name;
            SerialNumber = serialNumber;
            Address = address;
            FirmwareVersion = firmwareVersion;
        }

        public string Name { get; }

        public string SerialNumber { get; }

        public string Address { get; }

        public Version FirmwareVersion { get; }

        public bool IsInitialized { get; protected set; }

        public abstract Task InitializeAsync();

        public abstract void SetTimeout(ETimeout timeout);

        public abstract Task SetInteractionModeAsync(EInteractionMode interactionMode, CancellationToken cancellationToken = default);

        public abstract Task<string> QueryAsync(string command, CancellationToken cancellationToken = default);

        /// <summary>
        /// The IP address of the instrument's network adapter.
        /// </summary>
        public abstract Task<IPAddress> GetIPAddressAsync(CancellationToken cancellationToken = default);

        public abstract void Dispose();
    }
}
