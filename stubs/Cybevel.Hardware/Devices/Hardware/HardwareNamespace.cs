// Stand-in for the namespace Cybevel.Hardware.Devices.Hardware of the maker's instrument library (imported, nothing used).
namespace Cybevel.Hardware.Devices.Hardware
{
    /// <summary>
    /// Keeps the namespace, which callers import but take nothing from.
    /// </summary>
    internal static class HardwareNamespace
    {
    }
}
