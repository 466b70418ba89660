// Stand-in for the namespace Cybevel.Core.Environment of the maker's core library, which the app only imports.
namespace Cybevel.Core.Environment
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.Environment;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
