// Stand-in for the fiber description (type of IFiberDevice.Fiber) of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// The fiber an instrument is built for. (Not named Fiber: callers import this namespace
    /// together with the test plans' own Fiber.)
    /// </summary>
    public record FiberInfo(EFiberType FiberType, ECoreSize CoreSize);
}
