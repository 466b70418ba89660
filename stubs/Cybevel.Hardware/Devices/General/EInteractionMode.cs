// Stand-in for Cybevel.Hardware.Devices.General.EInteractionMode of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Who controls an instrument: its front panel (Local), the computer (Remote), or the
    /// computer with the front panel showing live readings (RealTime, Normal).
    /// </summary>
    public enum EInteractionMode
    {
        Local,
        Remote,
        Normal,
        RealTime
    }
}
