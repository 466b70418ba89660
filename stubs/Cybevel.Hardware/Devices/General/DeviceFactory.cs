// Stand-in for Cybevel.Hardware.Devices.General.DeviceFactory of the maker's instrument library.
using System.Net;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;

namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// Makes the instrument behind a network address. Instruments cannot be reached here, so it
    /// makes simulated ones: an RF460 single-mode RLM (1310 and 1550 nm, 2 detectors, 4 outputs
    /// and no switch behind them) and a 24-channel PTM.
    /// </summary>
    public class DeviceFactory
    {
        private static readonly Version firmwareVersion = new Version("01.00.00");

        public IRLM CreateRLM(IPAddress address, string serialNumber)
        {
            return new SimulatedRLM(address.ToString(), serialNumber, [1310, 1550], 2, [4], firmwareVersion, EFiberType.SM, ECoreSize.SingleMode, ERLMModel.RF460);
        }

        public IPTM CreatePTM(IPAddress address, string serialNumber)
        {
            return new SimulatedPTM(address.ToString(), serialNumber, 24, firmwareVersion);
        }
    }
}
