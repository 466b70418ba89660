// Stand-in for Cybevel.Hardware.Devices.General.ERangeStatus of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Whether a reading lay within the range the instrument can measure.
    /// </summary>
    public enum ERangeStatus
    {
        InRange,
        TooHigh,
        TooLow
    }
}
