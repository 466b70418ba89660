// Stand-in for Cybevel.Core.Messages.NewLogMessage of the maker's core library.
namespace Cybevel.Core.Messages
{
    /// <summary>
    /// Sent through the messenger by the logging service for each new entry of the user-facing log.
    /// </summary>
    public class NewLogMessage
    {
        internal NewLogMessage(Log log)
        {
            Log = log;
        }

        public Log Log { get; }
    }
}
