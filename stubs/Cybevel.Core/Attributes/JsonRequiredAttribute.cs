// Stand-in for Cybevel.Core.Attributes.JsonRequiredAttribute of the maker's core library.
namespace Cybevel.Core.Attributes
{
    /// <summary>
    /// Marks a property whose JSON key must be present for an object to be read as the declaring type;
    /// <c>JSONSerializationHelper.GetRequiredProperties</c> collects the marked properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class JsonRequiredAttribute : Attribute
    {
    }
}
