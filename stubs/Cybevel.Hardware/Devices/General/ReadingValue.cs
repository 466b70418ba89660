// Stand-in for Cybevel.Hardware.Devices.General.ReadingValue of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// One instrument reading and whether it lay within the instrument's range. It round-trips
    /// through System.Text.Json (traces store it).
    /// </summary>
    /// <param name="Value">The value read; NaN means no reading.</param>
    /// <param name="RangeStatus">Whether the true value lay above or below what the instrument
    /// can measure, in which case <paramref name="Value"/> is the range limit.</param>
    public record ReadingValue(double Value, ERangeStatus RangeStatus)
    {
        /// <summary>
        /// A reading within range.
        /// </summary>
        public static ReadingValue FromDouble(double value) => new ReadingValue(value, ERangeStatus.InRange);
    }
}
