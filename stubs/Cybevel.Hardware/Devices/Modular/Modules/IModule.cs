// Stand-in for Cybevel.Hardware.Devices.Modular.Modules.IModule of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Modular.Modules
{
    /// <summary>
    /// A module of a modular instrument.
    /// </summary>
    public interface IModule
    {
    }
}
