namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the user has decided to undo the last changes to the test block.
/// </summary>
class TestChangesCancelledMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="TestChangesCancelledMessage"/>.
    /// </summary>
    public TestChangesCancelledMessage()
    {
    }
}
