// Stand-in for Cybevel.Hardware.Devices.Polarity.EMappingMode of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// How the RD-P goes through the fibers it maps; test-plan template 2 uses Interleave.
    /// </summary>
    public enum EMappingMode
    {
        Default,
        Interleave
    }
}
