// Stand-in for the namespace Cybevel.Hardware.IniFiles of the maker's instrument library (imported, nothing used).
namespace Cybevel.Hardware.IniFiles
{
    /// <summary>
    /// Keeps the namespace, which callers import but take nothing from.
    /// </summary>
    internal static class IniFilesNamespace
    {
    }
}
