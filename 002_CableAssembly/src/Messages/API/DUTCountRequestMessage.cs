using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CableAssembly.Messages.API;

/// <summary>
/// Message request for the number of duts in the current test plan.
/// </summary>
class DUTCountRequestMessage : RequestMessage<int>
{
    /// <summary>
    /// Creates a new instance of <see cref="DUTCountRequestMessage"/>.
    /// </summary>
    public DUTCountRequestMessage()
    {
    }
}
