// Stand-in for Cybevel.Core.Messages.Log of the maker's core library.
using Cybevel.Core.Logging;

namespace Cybevel.Core.Messages
{
    /// <summary>
    /// One entry of the user-facing log: when, how severe and the (already translated) text.
    /// It shows as one line of text, e.g. in a list of the Logs page.
    /// </summary>
    public class Log
    {
        private readonly DateTime time;
        private readonly ELogLevel level;
        private readonly string message;

        internal Log(DateTime time, ELogLevel level, string message)
        {
            this.time = time;
            this.level = level;
            this.message = message;
        }

        /// <summary>
        /// "2024-05-01 13:45:10 Warning: text"; the level is named by its first spelling (Info, Warning, Error).
        /// </summary>
        public override string ToString()
        {
            string levelName = level switch
            {
                ELogLevel.Info => "Info",
                ELogLevel.Warning => "Warning",
                _ => "Error",
            };
            return $"{time:yyyy-MM-dd HH:mm:ss} {levelName}: {message}";
        }
    }
}
