using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that there is a station configuration problem.
/// </summary>
class SystemConfigurationErrorMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="SystemConfigurationErrorMessage"/>.
    /// </summary>
    /// <param name="systemHardwareRequirementsEvaluationResult">The system hardware requirements evaluation result.</param>
    public SystemConfigurationErrorMessage(SystemHardwareRequirementsEvaluationResult<ERDSPSystemHardwareRequirementsFailureReason> systemHardwareRequirementsEvaluationResult)
    {
        // Stored as given; receivers read the failure reasons from this result to report the
        // station configuration problem.
        SystemHardwareRequirementsEvaluationResult = systemHardwareRequirementsEvaluationResult;
    }

    /// <summary>
    /// The system requirements evaluation result.
    /// </summary>
    public SystemHardwareRequirementsEvaluationResult<ERDSPSystemHardwareRequirementsFailureReason> SystemHardwareRequirementsEvaluationResult { get; private set; }
}
