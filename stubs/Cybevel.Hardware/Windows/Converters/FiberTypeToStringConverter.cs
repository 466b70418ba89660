// Stand-in for Cybevel.Hardware.Converters.FiberTypeToStringConverter of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Converters
{
    /// <summary>
    /// Names a fiber type: short ("SM", "MM", "SM APC", "bare SM") or spelled out ("single
    /// mode", "multimode", "single mode APC", "bare single mode"), in English.
    /// </summary>
    public class FiberTypeToStringConverter
    {
        /// <param name="capitalize">Whether the name starts with a capital letter.</param>
        /// <param name="spellOut">Whether the name is spelled out rather than short.</param>
        public string Convert(EFiberType fiberType, bool capitalize, bool spellOut)
        {
            string singleMode = spellOut ? "single mode" : "SM";
            string name = fiberType switch
            {
                EFiberType.SM => singleMode,
                EFiberType.MM => spellOut ? "multimode" : "MM",
                EFiberType.SingleModeAPCFiber => singleMode + " APC",
                EFiberType.TbareSM => "bare " + singleMode,
                _ => fiberType.ToString()
            };
            return capitalize ? char.ToUpperInvariant(name[0]) + name[1..] : name;
        }
    }
}
