using Cybevel.TestPlanAutomation.Labels;

namespace CableAssembly.Messages.Labels;

/// <summary>
/// Message indicating that the labels have been generated.
/// </summary>
class LabelsGeneratedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelsGeneratedMessage"/>.
    /// </summary>
    /// <param name="labels">The labels.</param>
    public LabelsGeneratedMessage(ResultsLabels labels)
    {
        // The generated labels are passed to receivers as given.
        Labels = labels;
    }

    /// <summary>
    /// The labels.
    /// </summary>
    public ResultsLabels Labels { get; private set; }
}
