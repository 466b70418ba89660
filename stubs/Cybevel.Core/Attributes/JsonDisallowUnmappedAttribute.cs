// Stand-in for Cybevel.Core.Attributes.JsonDisallowUnmappedAttribute of the maker's core library.
namespace Cybevel.Core.Attributes
{
    /// <summary>
    /// Marks a class that must not be chosen for a JSON object carrying keys the class does not map.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JsonDisallowUnmappedAttribute : Attribute
    {
    }
}
