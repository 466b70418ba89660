using Cybevel.TestPlanAutomation.TestPlans.Status;

namespace CableAssembly.Messages.Status;

/// <summary>
/// Message indicating that the status is the "save partial results" status.
/// </summary>
class SavePartialResultsStatusMessage 
{
    /// <summary>
    /// Creates a new instance of <see cref="SavePartialResultsStatusMessage"/>.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <exception cref="ArgumentException"></exception>
    public SavePartialResultsStatusMessage(SavePartialResultStatus status)
    {
        // Restricts the message to the SavePartialResults kind even though the parameter type
        // already names it.
        if (status.Status != EStatus.SavePartialResults)
        {
            // Thrown before assignment, so receivers never see a mismatched status.
            throw new ArgumentException("Status is not a saved partial results status.");
        }

        Status = status;
    }

    /// <summary>
    /// The status.
    /// </summary>
    public SavePartialResultStatus Status { get; private set; }
}
