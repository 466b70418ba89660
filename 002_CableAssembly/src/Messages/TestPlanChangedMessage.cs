using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the test plan has changed.
/// </summary>
class TestPlanChangedMessage
{
    /// <summary>
    /// Null when the message carries no plan, which is the constructor's default.
    /// </summary>
    public TestPlan? TestPlan { get; set; }

    /// <summary>
    /// Creates a new instance of <see cref="TestPlanChangedMessage"/>.
    /// </summary>
    public TestPlanChangedMessage(TestPlan? testPlan = null)
    {
        TestPlan= testPlan;
    }
}
