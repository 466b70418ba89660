// Stand-in for Cybevel.Core.Utility.INotificationService of the maker's core library.
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Short notifications shown in a corner of the application window.
    /// </summary>
    public interface INotificationService
    {
        /// <returns><see langword="true"/> when shown at once; <see langword="false"/> when it waits for the service to start.</returns>
        Task<bool> NotifyAsync(ENotificationLevel level, string title, string message);

        /// <summary>
        /// Starts showing notifications, including those given before; call it once the window is shown.
        /// </summary>
        Task StartNotificationServiceAsync();
    }
}
