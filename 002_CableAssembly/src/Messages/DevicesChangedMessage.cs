namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the list of available devices changes.
    /// </summary>
    internal class DevicesChangedMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesChangedMessage"/> class.
        /// </summary>
        public DevicesChangedMessage()
        {
        }
    }
}
