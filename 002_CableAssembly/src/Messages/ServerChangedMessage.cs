using Cybevel.TestPlanAutomation.Servers;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the server changes.
    /// </summary>
    /// <param name="newServer">The new server.</param>
    internal class ServerChangedMessage
    {
        /// <summary>
        /// The server is stored as given, without a null check, and cannot be replaced afterwards.
        /// </summary>
        public ServerChangedMessage(IXNS newServer)
        {
            NewServer = newServer;
        }

        /// <summary>
        /// Gets the new server.
        /// </summary>
        public IXNS NewServer { get; private set; }
    }
}
