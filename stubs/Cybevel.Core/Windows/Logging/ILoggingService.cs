// Stand-in for Cybevel.Core.Logging.ILoggingService of the maker's core library.
namespace Cybevel.Core.Logging
{
    /// <summary>
    /// The user-facing log shown on the Logs page (apart from the developer log of Microsoft.Extensions.Logging).
    /// </summary>
    public interface ILoggingService
    {
        /// <param name="message">Text for the user, already translated.</param>
        void Log(ELogLevel level, string message);
    }
}
