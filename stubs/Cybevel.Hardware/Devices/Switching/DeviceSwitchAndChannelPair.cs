// Stand-in for Cybevel.Hardware.Devices.Switching.DeviceSwitchAndChannelPair of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Switching
{
    /// <summary>
    /// A channel to put a switch on. It round-trips through System.Text.Json (traces store it).
    /// </summary>
    public record DeviceSwitchAndChannelPair(int SwitchIndex, int Channel);
}
