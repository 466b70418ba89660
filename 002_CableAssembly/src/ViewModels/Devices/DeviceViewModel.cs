/*
 * Base view model that wraps one hardware device and reads its name and connection state straight
 * from it on each access.
 */
using Cybevel.Core.ViewModel;
using Cybevel.Hardware.Devices.General;

namespace CableAssembly.ViewModels.Devices
{
    internal abstract class DeviceViewModel : ViewModelBase
    {
        private readonly IDevice device;

        public DeviceViewModel(IDevice device)
        {
            this.device = device;
        }

        public bool IsConnected => device.IsInitialized;

        public override string Name => device.Name;
    }
}
