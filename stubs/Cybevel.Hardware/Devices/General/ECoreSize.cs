// Stand-in for Cybevel.Hardware.Devices.General.ECoreSize of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Core size of a fiber. The app names the single-mode 9 µm core <see cref="Size_9"/>.
    /// </summary>
    public enum ECoreSize
    {
        SingleMode,
        Multimode50,
        Multimode62_5,
        Size_9 = SingleMode
    }
}
