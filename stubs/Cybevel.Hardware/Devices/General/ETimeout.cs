// Stand-in for Cybevel.Hardware.Devices.General.ETimeout of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// How long the driver waits for a reply; Extended covers long sweeps.
    /// </summary>
    public enum ETimeout
    {
        Normal,
        Extended
    }
}
