// Stand-in for Cybevel.Hardware.Services.RDSPCameraValidator of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using Cybevel.Hardware.Devices.ReturnLoss;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Checks the station's RD-SP cameras against its RD-SP detectors.
    /// </summary>
    public class RDSPCameraValidator
    {
        /// <summary>
        /// Every camera set up for an RLM must have that RLM among the detectors; cameras set up
        /// for no meter need none.
        /// </summary>
        public SystemHardwareRequirementsEvaluationResult<ERDSPSystemHardwareRequirementsFailureReason> CheckIfAllCamerasAssociatedWithRDSPDetectors(List<IRLM> rdspDetectors, IReadOnlyList<CameraRecord> cameras)
        {
            return new(cameras
                .Where(camera => camera.DetectorSerialNumber is not null && !rdspDetectors.Any(detector => detector.SerialNumber == camera.DetectorSerialNumber))
                .Select(camera => new HardwareRequirementFailure<ERDSPSystemHardwareRequirementsFailureReason>(
                    ERDSPSystemHardwareRequirementsFailureReason.CameraWithoutDetector,
                    $"Camera {camera.SerialNumber} is set up for RLM {camera.DetectorSerialNumber}, which is not an RD-SP detector."))
                .ToList());
        }
    }
}
