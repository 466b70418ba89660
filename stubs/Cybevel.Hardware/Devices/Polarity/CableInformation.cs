// Stand-in for Cybevel.Hardware.Devices.Polarity.CableInformation of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// One cable of a polarity mapping session.
    /// </summary>
    /// <param name="MappingOffset">The detector number below the cable's first one.</param>
    public record CableInformation(int NumberOfFibers, int MappingOffset);
}
