// Stand-in for Cybevel.Core.WPF.Services.WPFNotificationService of the maker's core library.
using System.Windows;
using Cybevel.Core.Utility;
using Notification.Wpf.Controls;

namespace Cybevel.Core.WPF.Services
{
    /// <summary>
    /// Shows notifications in the <see cref="NotificationArea"/> of an application window whose name is the presenter
    /// tag. Notifications given before <see cref="StartNotificationServiceAsync"/> wait and are shown when it runs.
    /// </summary>
    public class WPFNotificationService : INotificationService
    {
        private readonly string presenterTag;
        private readonly object sync = new object();
        private readonly List<(string Title, string Message)> waiting = new List<(string Title, string Message)>();
        private NotificationArea? area;

        /// <param name="resources">The application's resources (the notification area styles itself).</param>
        /// <param name="presenterTag">The <c>x:Name</c> of the notification area.</param>
        public WPFNotificationService(ResourceDictionary resources, string presenterTag)
        {
            this.presenterTag = presenterTag;
        }

        /// <summary>
        /// Shows <paramref name="title"/> and <paramref name="message"/>; the level is not shown differently.
        /// </summary>
        public Task<bool> NotifyAsync(ENotificationLevel level, string title, string message)
        {
            lock (sync)
            {
                if (area is null)
                {
                    waiting.Add((title, message));
                    return Task.FromResult(false);
                }
            }

            area.Show(title, message);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Finds the notification area among the open windows (call it on the UI thread once the window is shown)
        /// and shows the waiting notifications.
        /// </summary>
        public Task StartNotificationServiceAsync()
        {
            NotificationArea found = Application.Current.Windows.Cast<Window>()
                .Select(window => window.FindName(presenterTag))
                .OfType<NotificationArea>()
                .First();
            lock (sync)
            {
                area = found;
                foreach ((string title, string message) in waiting)
                {
                    area.Show(title, message);
                }

                waiting.Clear();
            }

            return Task.CompletedTask;
        }
    }
}
