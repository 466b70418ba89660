// Stand-in for Cybevel.Hardware.Devices.Requirements.HardwareRequirementsEvaluationResult<TReason> of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Devices.Requirements
{
    /// <summary>
    /// The hardware requirements an instrument does not meet; none when it meets them all.
    /// </summary>
    public record HardwareRequirementsEvaluationResult<TReason>(IDevice Device, IReadOnlyList<HardwareRequirementFailure<TReason>> RequirementFailures)
        where TReason : Enum;
}
