// Stand-in for Cybevel.Core.Logging.LoggingService of the maker's core library.
using Cybevel.Core.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace Cybevel.Core.Logging
{
    /// <summary>
    /// Turns each call into a time-stamped <see cref="Messages.Log"/> entry and sends it as a <see cref="NewLogMessage"/>,
    /// which the Logs page collects.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        private readonly IMessenger messenger;

        public LoggingService(IMessenger messenger)
        {
            this.messenger = messenger;
        }

        public void Log(ELogLevel level, string message)
        {
            messenger.Send(new NewLogMessage(new Messages.Log(DateTime.Now, level, message)));
        }
    }
}
