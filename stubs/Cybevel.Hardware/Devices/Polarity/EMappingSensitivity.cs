// Stand-in for Cybevel.Hardware.Devices.Polarity.EMappingSensitivity of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// How faint an output the RD-P still counts as lit; High suits bare-fiber ends.
    /// </summary>
    public enum EMappingSensitivity
    {
        Default,
        High
    }
}
