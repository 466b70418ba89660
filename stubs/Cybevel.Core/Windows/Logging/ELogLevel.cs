// Stand-in for Cybevel.Core.Logging.ELogLevel of the maker's core library.
namespace Cybevel.Core.Logging
{
    /// <summary>
    /// Severity of a user-facing log entry. The app writes several levels in two spellings, which are the same value.
    /// </summary>
    public enum ELogLevel
    {
        Info,
        Information = Info,
        Warning,
        Warn = Warning,
        Error,
        ERROR = Error,
    }
}
