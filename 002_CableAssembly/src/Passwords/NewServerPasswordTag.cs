/*
 * Single-value holder: the constructor's string becomes Tag, whose setter is private.
 */
namespace CableAssembly.Passwords
{
    public class NewServerPasswordTag(string newServerPasswordTag)
    {
        public string Tag { get; private set; } = newServerPasswordTag;
    }
}
