// Stand-in for the namespace NGettext.WPF of the NGettext.Wpf package (not served); the app imports it and uses nothing from it.
namespace NGettext.WPF
{
    /// <summary>
    /// Makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
