// Stand-in for Cybevel.Hardware.Devices.Power.EResolution of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Power
{
    /// <summary>
    /// Resolution of IL readings. Test plans store the first three as 1 to 3; the app's
    /// spellings are aliases of them in that order (1 dB, 0.1 dB, 0.01 dB steps). Only
    /// <see cref="HighResolution"/> needs a meter that supports IL resolution.
    /// </summary>
    public enum EResolution
    {
        FourPointFive,
        TwoPointFive,
        TwoDecimalTwo,
        HighResolution,
        R1dB = FourPointFive,
        R0dot1dB = TwoPointFive,
        R0dot01dB = TwoDecimalTwo,
        ThreeDigit = TwoDecimalTwo
    }
}
