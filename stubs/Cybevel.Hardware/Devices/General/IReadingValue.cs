// Stand-in for Cybevel.Hardware.Devices.General.IReadingValue of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// One instrument reading.
    /// </summary>
    public interface IReadingValue
    {
        /// <summary>
        /// The value read; NaN means no reading.
        /// </summary>
        double Value { get; }
    }
}
