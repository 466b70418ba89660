/*
 * Wraps a single string tag set once from the primary constructor argument.
 */
namespace CableAssembly.Passwords
{
    public class DatabasePasswordTag(string databasePasswordTag)
    {
        public string Tag { get; private set; } = databasePasswordTag;
    }
}
