// Stand-in for Cybevel.Hardware.Factories.SimulatedDeviceFactory of the maker's instrument library.
using System.Net;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;

namespace Cybevel.Hardware.Factories
{
    /// <summary>
    /// Makes simulated instruments for running without hardware.
    /// </summary>
    public class SimulatedDeviceFactory
    {
        /// <summary>
        /// A simulated RLM at the local address.
        /// </summary>
        /// <param name="switchChannels">Channels of switch 0 (the meter outputs), 1, 2 and so on.</param>
        public SimulatedRLM CreateSimulatedRLM(string serialNumber, List<int> wavelengths, int numberOfDetectors, List<int> switchChannels, Version firmwareVersion, EFiberType fiberType, ECoreSize coreSize, ERLMModel model)
        {
            return new SimulatedRLM(IPAddress.Loopback.ToString(), serialNumber, wavelengths, numberOfDetectors, switchChannels, firmwareVersion, fiberType, coreSize, model);
        }
    }
}
