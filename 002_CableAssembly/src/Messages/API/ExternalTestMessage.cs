using CableAssembly.Models.API;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CableAssembly.Messages.API;

/// <summary>
/// Message containing an external test.
/// </summary>
class ExternalTestMessage : AsyncRequestMessage<EExternalTestMessageResponse>
{
    /// <summary>
    /// Creates a new instance of <see cref="ExternalTestMessage"/>
    /// </summary>
    /// <param name="test">The external test.</param>
    public ExternalTestMessage(ExternalTest test)
    {
        // The requester awaits the response value from whichever receiver handles this test.
        Test = test;
    }

    /// <summary>
    /// The external test.
    /// </summary>
    public ExternalTest Test { get; private set; }
}
