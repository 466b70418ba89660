// Stand-in for the namespace Cybevel.Core.Presentation.WindowsWPF of the maker's core library, which the app only imports.
namespace Cybevel.Core.Presentation.WindowsWPF
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.Presentation.WindowsWPF;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
