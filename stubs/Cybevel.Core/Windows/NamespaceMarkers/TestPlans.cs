// Stand-in for the namespace Cybevel.Core.TestPlans of the maker's core library, which the app only imports.
namespace Cybevel.Core.TestPlans
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.TestPlans;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
