using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the test block is about to be changed.
/// </summary>
class TestBlockChangingMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestBlockChangingMessage"/>.
    /// </summary>
    /// <param name="newTestBlock">The new test block.</param>
    public TestBlockChangingMessage(TestBlock newTestBlock)
    {
        // Sent before the change takes effect, so receivers can still act on the current block.
        NewTestBlock = newTestBlock;
    }

    /// <summary>
    /// The new test block.
    /// </summary>
    public TestBlock NewTestBlock { get; private set; }
}
