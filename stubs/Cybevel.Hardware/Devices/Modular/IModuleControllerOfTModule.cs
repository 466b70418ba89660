// Stand-in for Cybevel.Hardware.Devices.Modular.IModuleController<TModule> of the maker's instrument library.
using Cybevel.Hardware.Devices.Modular.Modules;

namespace Cybevel.Hardware.Devices.Modular
{
    /// <summary>
    /// An instrument made of modules of one kind.
    /// </summary>
    public interface IModuleController<TModule> : IModuleController
        where TModule : IModule
    {
        new IReadOnlyList<TModule> Modules { get; }
    }
}
