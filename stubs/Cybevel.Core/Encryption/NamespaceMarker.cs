// Stand-in for the namespace Cybevel.Core.Encryption of the maker's core library, which the callers only import.
namespace Cybevel.Core.Encryption
{
    /// <summary>
    /// Keeps the namespace in existence, so that <c>using Cybevel.Core.Encryption;</c> compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
