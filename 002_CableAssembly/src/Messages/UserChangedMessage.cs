using CableAssembly.ViewModels;

namespace CableAssembly.Messages;

/// <summary>
/// Message indicating that the selected user has changed.
/// </summary>
class UserChangedMessage
{
    /// <summary>
    /// Creates a new instance of <see cref="UserChangedMessage"/>.
    /// </summary>
    /// <param name="newUser">The new selected user.</param>
    public UserChangedMessage(EUser newUser)
    {
        // The user value is stored as given; this class does no checking on it.
        NewUser = newUser;
    }

    /// <summary>
    /// The new selected user.
    /// </summary>
    public EUser NewUser { get; private set; }
}
