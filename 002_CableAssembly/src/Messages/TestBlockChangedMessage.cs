using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the test block was changed.
/// </summary>
class TestBlockChangedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestBlockChangedMessage"/>.
    /// </summary>
    /// <param name="newTestBlock">The new test block.</param>
    /// <param name="testPlanChanged">true if the test plan was changed, false if only the test block was changed.</param>
    public TestBlockChangedMessage(TestBlock newTestBlock, bool testPlanChanged)
    {
        // The block is stored as given, even when the test plan changed along with it.
        NewTestBlock = newTestBlock;
        // Receivers use this flag to tell a plan-level change from a change to the block alone.
        TestPlanChanged = testPlanChanged;
    }

    /// <summary>
    /// The new test block.
    /// </summary>
    public TestBlock NewTestBlock { get; private set; }

    /// <summary>
    /// True if the test plan changed as part of the update.
    /// </summary>
    public bool TestPlanChanged { get; private set; }
}
