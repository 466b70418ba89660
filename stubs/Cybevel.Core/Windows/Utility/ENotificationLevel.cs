// Stand-in for Cybevel.Core.Utility.ENotificationLevel of the maker's core library.
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Severity of a notification.
    /// </summary>
    public enum ENotificationLevel
    {
        Warning,
        Error,
    }
}
