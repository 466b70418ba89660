// Stand-in for Cybevel.Hardware.Devices.Modular.Modules.Switching.ISwitchModule of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Modular.Modules.Switching
{
    /// <summary>
    /// A switch module of an optical switch (OSX).
    /// </summary>
    public interface ISwitchModule : IModule
    {
    }
}
