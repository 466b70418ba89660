// Stand-in for Cybevel.Core.Theming.EApplicationTheme of the maker's core library.
namespace Cybevel.Core.Theming
{
    /// <summary>
    /// The colour theme of the application.
    /// </summary>
    public enum EApplicationTheme
    {
        /// <summary>
        /// Follows the Windows setting (also spelled <see cref="SameAsOS"/>).
        /// </summary>
        System,
        SameAsOS = System,
        Light,
        Dark,
    }
}
