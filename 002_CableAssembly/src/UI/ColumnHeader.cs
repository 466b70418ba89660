namespace CableAssembly.UI
{
    /// <summary>
    /// Column Header
    /// </summary>
    internal class ColumnHeader
    {
        /// <summary>
        /// Header, Subscript and Suffix are drawn as plain text, subscript, then a space and the
        /// suffix.
        /// </summary>
        public ColumnHeader(string header, string subscript, string suffix)
        {
            Header = header;
            Subscript = subscript;
            Suffix = suffix;
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets the subscript.
        /// </summary>
        public string Subscript { get; private set; }

        /// <summary>
        /// Gets the suffix.
        /// </summary>
        public string Suffix { get; private set; }
    }
}
