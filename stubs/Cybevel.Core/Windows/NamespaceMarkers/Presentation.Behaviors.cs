// Stand-in for the namespace Cybevel.Core.Presentation.Behaviors of the maker's core library, which the app only imports.
namespace Cybevel.Core.Presentation.Behaviors
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.Presentation.Behaviors;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
