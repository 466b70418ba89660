// Stand-in for Cybevel.Hardware.Devices.General.ICompositeDevice of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// An instrument made of other instruments (an RD-P is a camera plus an RLM or a PTM).
    /// </summary>
    public interface ICompositeDevice : IDevice
    {
        /// <summary>
        /// The instruments it is made of; the first is the meter it was built from.
        /// </summary>
        IReadOnlyList<IDevice> Subdevices { get; }
    }
}
