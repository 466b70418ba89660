// Stand-in for Cybevel.Hardware.Devices.Switching.IOSX of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Modular;
using Cybevel.Hardware.Devices.Modular.Modules.Switching;

namespace Cybevel.Hardware.Devices.Switching
{
    /// <summary>
    /// Optical switch (OSX): an instrument made of switch modules.
    /// </summary>
    public interface IOSX : IDevice, IModuleController<ISwitchModule>
    {
    }
}
