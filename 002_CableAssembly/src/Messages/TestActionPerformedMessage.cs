using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that a test action was performed and can be undone/redone/refreshed.
/// </summary>
class TestActionPerformedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestActionPerformedMessage"/>.
    /// </summary>
    /// <param name="action">The performed action.</param>
    public TestActionPerformedMessage(ITestBlockAction action)
    {
        // Receivers keep this action so it can later be undone, redone or refreshed.
        Action = action;
    }

    /// <summary>
    /// The performed action.
    /// </summary>
    public ITestBlockAction Action { get; private set; }
}
