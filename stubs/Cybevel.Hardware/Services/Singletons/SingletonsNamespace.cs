// Stand-in for the namespace Cybevel.Hardware.Services.Singletons of the maker's instrument library (imported, nothing used).
namespace Cybevel.Hardware.Services.Singletons
{
    /// <summary>
    /// Keeps the namespace, which callers import but take nothing from.
    /// </summary>
    internal static class SingletonsNamespace
    {
    }
}
