// Stand-in for GenerateSyncMethodsAttribute and GenerateSyncMethodAttribute of the maker's Hardware.Generators.Attributes.
namespace Hardware.Generators.Attributes
{
    /// <summary>
    /// Marks a class whose async methods marked with <see cref="GenerateSyncMethodAttribute"/> get
    /// synchronous twins from the maker's source generator (not run here: the app writes them itself).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GenerateSyncMethodsAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks an async method that gets a synchronous twin (see <see cref="GenerateSyncMethodsAttribute"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class GenerateSyncMethodAttribute : Attribute
    {
    }
}
