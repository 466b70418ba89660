// Stand-in for Cybevel.Hardware.Services.IRDPFactory of the maker's instrument library.
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using Cybevel.Hardware.Devices.ReturnLoss;

namespace Cybevel.Hardware.Services
{
    /// <summary>
    /// Makes RD-Ps and RD-SPs from the station's cameras and an RLM or a PTM.
    /// </summary>
    public interface IRDPFactory
    {
        /// <summary>
        /// The cameras of the station.
        /// </summary>
        IReadOnlyList<CameraRecord> GetCameras();

        IRDP CreateRDP(IRLM rlm, IReadOnlyList<CameraRecord> cameras);

        IRDP CreateRDP(IPTM ptm, IReadOnlyList<CameraRecord> cameras);

        bool CheckIfRLMMeetsHardwareRequirements(IRLM rlm, IReadOnlyList<CameraRecord> cameras);

        HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason> CheckIfRLMMeetsHardwareRequirementsWithDetails(IRLM rlm, IReadOnlyList<CameraRecord> cameras);
    }
}
