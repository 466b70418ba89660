namespace CableAssembly.Messages
{
    /// <summary>
    /// Requests XNS refresh.
    /// </summary>
    internal class ServerRefreshedMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerRefreshedMessage"/> class.
        /// </summary>
        public ServerRefreshedMessage()
        {
        }
    }
}
