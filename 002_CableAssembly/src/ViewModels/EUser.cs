namespace CableAssembly.ViewModels
{
    /// <summary>
    /// The kind of user logged in to the application.
    /// </summary>
    internal enum EUser
    {
        /// <summary>
        /// An operator: runs tests, cannot change settings.
        /// </summary>
        Operator,

        /// <summary>
        /// An administrator: may change settings, servers and see the logs.
        /// </summary>
        Admin
    }
}
