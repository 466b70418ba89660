// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.ELengthMode of the maker's instrument library.
namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// Longest assembly the RLM sweeps for. The app's spellings are aliases.
    /// </summary>
    public enum ELengthMode
    {
        Lt100M,
        Lt500M,
        Lt1500M,
        Lt4000M,
        MRLM,
        OneHundredMeters = Lt100M,
        FiveHundredMeters = Lt500M,
        OneThousandFiveHundredMeters = Lt1500M,
        TwoHundredFeet = Lt4000M
    }
}
