/*
 * Collects log entries into an observable list for the logs menu page and restricts that page to
 * the admin user. New entries arrive as messages and are added on the thread that built the view
 * model.
 */
using CableAssembly.Messages;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using System.Collections.ObjectModel;
using System.Threading;

namespace CableAssembly.ViewModels
{
    internal class LogsViewModel : MenuViewModelBase
    {
        private readonly SynchronizationContext synchronizationContext;

        public LogsViewModel(ICatalogProvider catalogProvider) : base(catalogProvider)
        {
            // Captures the constructing thread's context, which may be null, so log messages
            // raised on other threads can be posted back to it.
            synchronizationContext = SynchronizationContext.Current;
            // Overrides the base default of true, so access stays denied until a user-changed
            // message names the admin.
            UserHasAccess = false;
            Logs = new ObservableCollection<Log>();
            Messenger.Register<LogsViewModel, NewLogMessage>(this, static (r, m) => r.HandleNewLogMessage(m));
            Messenger.Register<LogsViewModel, UserChangedMessage>(this, static (r, m) => r.HandleUserChangedMessage(m));
        }

        public ObservableCollection<Log> Logs { get; private set; }

        public override string Name
        {
            get { return catalogProvider.CurrentCatalog.GetString("Logs"); }
        }

        private void HandleNewLogMessage(NewLogMessage message)
        {
            if (synchronizationContext == null || synchronizationContext == SynchronizationContext.Current)
            {
                Logs.Add(message.Log);
            }
            else
            {
                synchronizationContext.Post(state => Logs.Add(state as Log), message.Log);
            }
        }

        private void HandleUserChangedMessage(UserChangedMessage message)
        {
            UserHasAccess = message.NewUser == EUser.Admin;
        }
    }
}
