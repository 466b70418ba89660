// Stand-in for Cybevel.Core.Utility.EScope of the maker's core library.
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Where a saved setting applies.
    /// </summary>
    public enum EScope
    {
        /// <summary>
        /// The application on this computer, for every user (the common application data folder).
        /// </summary>
        Application,

        /// <summary>
        /// This device for the current user (the local application data folder).
        /// </summary>
        Device,
    }
}
