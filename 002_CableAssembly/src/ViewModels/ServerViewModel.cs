using CableAssembly.Messages;
using CableAssembly.Models.Servers;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.TestPlans;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels;

/// <summary>
/// The server view model.
/// </summary>
internal class ServerViewModel : MenuViewModelBase
{
    #region Fields

    private readonly Server server;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="ServerViewModel"/>.
    /// </summary>
    /// <param name="server">The instance of <see cref="Server" />.</param>
    /// <param name="catalogProvider">The instance of <see cref="ICatalogProvider" />.</param>
    public ServerViewModel(Server server, ICatalogProvider catalogProvider)
        : base(catalogProvider)
    {
        this.server = server;
        // Hidden until a UserChangedMessage reports an admin.
        this.UserHasAccess = false;
        Messenger.Register<ServerChangedMessage>(this, (r, m) => ((ServerViewModel)r).HandleServerChangedMessage(m));
        Messenger.Register<UserChangedMessage>(this, (r, m) => ((ServerViewModel)r).HandleUserChangedMessage(m));
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the name that describes this item.
    /// </summary>
    public override string Name => "XNS";

    /// <summary>
    /// Gets the URL to the server.
    /// </summary>
    public string URL => !server.IsConnected ? "about:blank" : server.URL;

    #endregion

    #region Event Handlers

    void HandleServerChangedMessage(ServerChangedMessage message)
    {
        // URL is computed, so a server change must raise its change notification by hand.
        OnPropertyChanged(nameof(URL));
    }

    private void HandleUserChangedMessage(UserChangedMessage message)
    {
        // Only Admin gets access; any other user hides the page again.
        this.UserHasAccess = message.NewUser == EUser.Admin ? true : false;
    }
    #endregion
}
