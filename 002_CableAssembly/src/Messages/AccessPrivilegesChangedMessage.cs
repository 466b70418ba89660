using CableAssembly.ViewModels;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when <see cref="MenuViewModelBase.HasAccess"/> changes.
    /// </summary>
    /// <param name="source">The view model source.</param>
    /// <param name="hasAccess">The new value of the has access property.</param>
    internal class AccessPrivilegesChangedMessage
    {
        /// <summary>
        /// The source lets receivers tell which menu view model changed. Both values are fixed at
        /// construction and stored without validation.
        /// </summary>
        public AccessPrivilegesChangedMessage(MenuViewModelBase source, bool hasAccess)
        {
            Source = source;
            HasAccess = hasAccess;
        }

        /// <summary>
        /// Gets the source of the access privileges changed message.
        /// </summary>
        public MenuViewModelBase Source { get; private set; }

        /// <summary>
        /// Gets the new value of the has access property.
        /// </summary>
        public bool HasAccess { get; private set; }
    }
}
