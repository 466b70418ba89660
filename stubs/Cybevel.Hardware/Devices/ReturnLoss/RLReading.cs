// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.RLReading of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// One RL read: RL at end A, at end B and in total (dB), and the DUT length (m). It
    /// round-trips through System.Text.Json (traces store it).
    /// </summary>
    public record RLReading(ReadingValue RLa, ReadingValue RLb, ReadingValue RLtotal, double Length);
}
