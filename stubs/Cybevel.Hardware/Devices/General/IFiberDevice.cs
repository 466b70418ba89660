// Stand-in for Cybevel.Hardware.Devices.General.IFiberDevice of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// An instrument built for one kind of fiber.
    /// </summary>
    public interface IFiberDevice : IDevice
    {
        FiberInfo Fiber { get; }
    }
}
