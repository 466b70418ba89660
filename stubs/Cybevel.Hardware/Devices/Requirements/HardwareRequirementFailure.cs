// Stand-in for Cybevel.Hardware.Devices.Requirements.HardwareRequirementFailure<TReason> of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Requirements
{
    /// <summary>
    /// One hardware requirement that is not met: why, and a sentence that says so.
    /// </summary>
    public record HardwareRequirementFailure<TReason>(TReason Reason, string Message)
        where TReason : Enum;
}
