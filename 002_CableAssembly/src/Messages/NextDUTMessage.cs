namespace CableAssembly.Messages
{
    /// <summary>
    /// Instructs to load the next DUT to be tested.
    /// </summary>
    internal class NextDUTMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NextDUTMessage"/> class.
        /// </summary>
        public NextDUTMessage()
        {
        }
    }
}
