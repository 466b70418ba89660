// Stand-in for Cybevel.Hardware.Devices.Modular.IModuleController of the maker's instrument library.
using Cybevel.Hardware.Devices.Modular.Modules;

namespace Cybevel.Hardware.Devices.Modular
{
    /// <summary>
    /// An instrument made of modules.
    /// </summary>
    public interface IModuleController
    {
        IReadOnlyList<IModule> Modules { get; }

        int NumberOfModules { get; }
    }
}
