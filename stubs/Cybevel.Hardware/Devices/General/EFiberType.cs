// Stand-in for Cybevel.Hardware.Devices.General.EFiberType of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Fiber type an instrument is built for. The library and the app spell single mode and
    /// multimode differently; the spellings are aliases of <see cref="SM"/> and <see cref="MM"/>.
    /// </summary>
    public enum EFiberType
    {
        SM,
        MM,
        SingleModeAPCFiber,
        TbareSM,
        SingleMode = SM,
        SingleModeFiber = SM,
        Multimode = MM,
        MultiMode = MM
    }
}
