// Stand-in for the namespace NGettext.Wpf of the NGettext.Wpf package (not served); the app imports it and uses nothing from it.
namespace NGettext.Wpf
{
    /// <summary>
    /// Makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
