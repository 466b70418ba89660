// Stand-in for Cybevel.Hardware.Devices.Requirements.SystemHardwareRequirementsEvaluationResult<TReason> of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Requirements
{
    /// <summary>
    /// The hardware requirements the station as a whole does not meet.
    /// </summary>
    public record SystemHardwareRequirementsEvaluationResult<TReason>(IReadOnlyList<HardwareRequirementFailure<TReason>> RequirementFailures)
        where TReason : Enum
    {
        public bool SystemMeetsRequirements => RequirementFailures.Count == 0;
    }
}
