// Stand-in for Cybevel.Hardware.Services.RDPFactory of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Makes RD-Ps from a camera and an RLM or a PTM. A meter takes the camera set up for it,
    /// else the first camera set up for no meter. The stand-in has no camera driver: it finds
    /// no camera itself, and the RD-Ps it makes are <see cref="SimulatedRDP"/>s over the given
    /// meter.
    /// </summary>
    public class RDPFactory : IRDPFactory
    {
        private readonly IReadOnlyList<CameraRecord> cameras;

        public RDPFactory()
            : this([])
        {
        }

        /// <param name="cameras">The cameras of the station.</param>
        protected RDPFactory(IReadOnlyList<CameraRecord> cameras)
        {
            this.cameras = cameras;
        }

        public IReadOnlyList<CameraRecord> GetCameras() => cameras;

        /// <exception cref="InvalidOperationException">No camera is there for the RLM.</exception>
        public IRDP CreateRDP(IRLM rlm, IReadOnlyList<CameraRecord> cameras) => CreateSimulatedRDP(rlm, RequireCamera(rlm, cameras));

        /// <exception cref="InvalidOperationException">No camera is there for the PTM.</exception>
        public IRDP CreateRDP(IPTM ptm, IReadOnlyList<CameraRecord> cameras) => CreateSimulatedRDP(ptm, RequireCamera(ptm, cameras));

        public bool CheckIfRLMMeetsHardwareRequirements(IRLM rlm, IReadOnlyList<CameraRecord> cameras)
        {
            return CheckIfRLMMeetsHardwareRequirementsWithDetails(rlm, cameras).RequirementFailures.Count == 0;
        }

        /// <summary>
        /// An RLM needs a camera, a single-mode or multimode fiber type and a laser.
        /// </summary>
        public HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason> CheckIfRLMMeetsHardwareRequirementsWithDetails(IRLM rlm, IReadOnlyList<CameraRecord> cameras)
        {
            var failures = new List<HardwareRequirementFailure<ERDPRequirementFailureReason>>();
            if (FindCamera(rlm, cameras) is null)
            {
                failures.Add(new(ERDPRequirementFailureReason.NoCamera, "No camera is set up for it or free."));
            }

            if (rlm.Fiber.FiberType is not (EFiberType.SM or EFiberType.MM))
            {
                failures.Add(new(ERDPRequirementFailureReason.UnsupportedFiberType, $"Its fiber type {rlm.Fiber.FiberType} is neither single mode nor multimode."));
            }

            if (rlm.Wavelengths.Count == 0)
            {
                failures.Add(new(ERDPRequirementFailureReason.NoWavelength, "It has no laser."));
            }

            return new(rlm, failures);
        }

        /// <summary>
        /// The RD-P made of the camera and the meter.
        /// </summary>
        protected virtual SimulatedRDP CreateSimulatedRDP(IDevice meter, CameraRecord camera) => new SimulatedRDP(meter, camera.SerialNumber);

        private static CameraRecord? FindCamera(IDevice meter, IReadOnlyList<CameraRecord> cameras)
        {
            return cameras.FirstOrDefault(camera => camera.DetectorSerialNumber == meter.SerialNumber) ?? cameras.FirstOrDefault(camera => camera.DetectorSerialNumber is null);
        }

        private static CameraRecord RequireCamera(IDevice meter, IReadOnlyList<CameraRecord> cameras)
        {
            return FindCamera(meter, cameras) ?? throw new InvalidOperationException($"No camera for {meter.Name}-{meter.SerialNumber}.");
        }
    }
}
