// Stand-in for Cybevel.Hardware.Services.SimulatedRDPFactory of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// An RD-P factory with one simulated camera that works with any meter, for running without
    /// hardware. What it is configured with applies to the RD-Ps it makes from then on.
    /// </summary>
    public class SimulatedRDPFactory : RDPFactory
    {
        private readonly Lock gate = new Lock();

        private bool createRDSP;

        private int failureChance;

        private List<List<int?>> mappings = [];

        private int numberOfRDPsMade;

        public SimulatedRDPFactory()
            : base([new CameraRecord("SIMCAM-0001", null)])
        {
        }

        /// <summary>
        /// Whether an RLM is made an RD-SP rather than an RD-P.
        /// </summary>
        public void ConfigureRDSPCreation(bool createRDSP)
        {
            lock (gate)
            {
                this.createRDSP = createRDSP;
            }
        }

        /// <summary>
        /// Percentage of polarity mappings that fail: 0 never, 100 always.
        /// </summary>
        public void ConfigureFailureChance(int percent)
        {
            lock (gate)
            {
                failureChance = percent;
            }
        }

        /// <summary>
        /// The fiber mappings the RD-Ps get in turn, starting again with the first: entry n of a
        /// mapping is the detector fiber n + 1 reaches, null for none. Without mappings fiber n
        /// reaches detector n.
        /// </summary>
        public void ConfigureMappings(List<IEnumerable<int?>> mappings)
        {
            lock (gate)
            {
                this.mappings = mappings.Select(mapping => mapping.ToList()).ToList();
                numberOfRDPsMade = 0;
            }
        }

        protected override SimulatedRDP CreateSimulatedRDP(IDevice meter, CameraRecord camera)
        {
            lock (gate)
            {
                SimulatedRDP rdp = createRDSP && meter is IRLM rlm ? new SimulatedCompositeRDSP(rlm, camera.SerialNumber) : base.CreateSimulatedRDP(meter, camera);
                rdp.FiberMapping.ConfigureFailureChance(failureChance);
                if (mappings.Count > 0)
                {
                    rdp.FiberMapping.Configure(mappings[numberOfRDPsMade % mappings.Count]);
                }

                numberOfRDPsMade++;
                return rdp;
            }
        }
    }
}
