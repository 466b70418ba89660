// Stand-in for Cybevel.Hardware.Devices.General.IDevice of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Any instrument (RLM, PTM, RD-P, RD-SP, OSX): its identity, initialization and the commands
    /// every instrument understands.
    /// </summary>
    public interface IDevice : IDisposable
    {
        /// <summary>
        /// Model name of the instrument.
        /// </summary>
        string Name { get; }

        string SerialNumber { get; }

        /// <summary>
        /// Where the instrument is reached, for example its IP address.
        /// </summary>
        string Address { get; }

        Version FirmwareVersion { get; }

        bool IsInitialized { get; }

        /// <summary>
        /// Connects to the instrument; <see cref="IsInitialized"/> is true afterwards.
        /// </summary>
        Task InitializeAsync();

        void SetTimeout(ETimeout timeout);

        Task SetInteractionModeAsync(EInteractionMode interactionMode, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends a raw SCPI command line and returns the reply without its terminator.
        /// </summary>
        Task<string> QueryAsync(string command, CancellationToken cancellationToken = default);
    }
}
