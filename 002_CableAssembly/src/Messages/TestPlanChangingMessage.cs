using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the test plan is changing.
/// </summary>
class TestPlanChangingMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestPlanChangingMessage"/>.
    /// </summary>
    /// <param name="newTestPlan">The new test plan.</param>
    public TestPlanChangingMessage(TestPlan newTestPlan)
    {
        // Sent before the switch, so receivers still hold the previous plan while handling it.
        NewTestPlan = newTestPlan;
    }

    /// <summary>
    /// The new test plan.
    /// </summary>
    public TestPlan NewTestPlan { get; private set; }
}
