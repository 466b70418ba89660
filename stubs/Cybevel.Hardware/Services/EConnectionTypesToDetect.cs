// Stand-in for Cybevel.Hardware.Services.EConnectionTypesToDetect of the maker's instrument library.
namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Which connections hardware detection looks at.
    /// </summary>
    public enum EConnectionTypesToDetect
    {
        All
    }
}
