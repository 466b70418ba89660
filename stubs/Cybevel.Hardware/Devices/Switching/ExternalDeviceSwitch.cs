// Stand-in for Cybevel.Hardware.Devices.Switching.ExternalDeviceSwitch of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Switching
{
    /// <summary>
    /// A switch of an instrument that is an external optical switch (OSX) driven through it.
    /// </summary>
    /// <param name="SerialNumber">The serial number of the OSX.</param>
    public record ExternalDeviceSwitch(int Index, int NumberOfChannels, string SerialNumber) : DeviceSwitch(Index, NumberOfChannels);
}
