namespace CableAssembly.Messages
{
    /// <summary>
    /// Instructs to go back to test selection.
    /// </summary>
    internal class SelectTestGoBackMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectTestGoBackMessage"/> class.
        /// </summary>
        public SelectTestGoBackMessage()
        {
        }
    }
}
