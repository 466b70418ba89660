// Stand-in for the namespace Cybevel.Core.Services of the maker's core library, which the app only imports.
namespace Cybevel.Core.Services
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.Services;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
