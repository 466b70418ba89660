// Stand-in for Cybevel.Hardware.Devices.Polarity.IPTM of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Source;

namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// Polarity meter (PTM): finds which output detector each input fiber reaches.
    /// </summary>
    public interface IPTM : IDevice, ILightSource
    {
        int NumberOfChannels { get; }

        /// <summary>
        /// Maps the fibers: entry n is the detector fiber n + 1 reaches, null for none.
        /// </summary>
        /// <exception cref="Exceptions.PolarityMappingFailedException">The fibers could not be mapped.</exception>
        Task<IReadOnlyList<int?>> MapPolarityAsync(int numberOfFibers, CancellationToken cancellationToken);

        /// <summary>
        /// Lights the visual fault locator on the given channel.
        /// </summary>
        Task TurnOnVFLModeAsync(int channel, CancellationToken cancellationToken);
    }
}
