// Stand-in for Cybevel.Hardware.Devices.Switching.DeviceSwitch of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Switching
{
    /// <summary>
    /// A switch of an instrument: index 0 is the meter's own outputs, 1 and up the switches
    /// behind them. Channels count from 1.
    /// </summary>
    public record DeviceSwitch(int Index, int NumberOfChannels);
}
