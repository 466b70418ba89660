using System.Globalization;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the culture of the user changed.
    /// </summary>
    /// <param name="newCulture">The new culture information object.</param>
    internal class CultureChangedMessage
    {
        /// <summary>
        /// The culture is stored as given, without a null check, and cannot be replaced later.
        /// </summary>
        public CultureChangedMessage(CultureInfo newCulture)
        {
            NewCulture = newCulture;
        }

        /// <summary>
        /// Gets the culture information object of the new culture.
        /// </summary>
        public CultureInfo NewCulture { get; private set; }
    }
}
