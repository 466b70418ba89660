// Stand-in for the namespace TIS.Imaging.ICHardware of the camera SDK TIS.Imaging (not served); the app imports it and uses nothing from it.
namespace TIS.Imaging.ICHardware
{
    /// <summary>
    /// Makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
