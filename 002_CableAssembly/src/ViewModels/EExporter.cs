namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Which of the station's two export locations a command or message is about.
    /// </summary>
    internal enum EExporter
    {
        /// <summary>
        /// The first (primary) export location.
        /// </summary>
        First,

        /// <summary>
        /// The second export location.
        /// </summary>
        Second
    }
}
