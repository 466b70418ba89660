// Stand-in for the namespace Cybevel.Core.API of the maker's core library, which the app only imports.
namespace Cybevel.Core.API
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.API;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
