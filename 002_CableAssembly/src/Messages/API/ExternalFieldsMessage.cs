using CableAssembly.Models.API;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CableAssembly.Messages.API;

/// <summary>
/// Message containing the external fields.
/// </summary>
class ExternalFieldsMessage : AsyncRequestMessage<bool>
{
    /// <summary>
    /// Creates a new instance of <see cref="ExternalFieldsMessage"/>
    /// </summary>
    /// <param name="fields">The external fields.</param>
    public ExternalFieldsMessage(ExternalFields fields)
    {
        // The requester awaits the bool reply set by whichever receiver handles these fields.
        Fields = fields;
    }

    /// <summary>
    /// The external fields.
    /// </summary>
    public ExternalFields Fields { get; private set; }
}
