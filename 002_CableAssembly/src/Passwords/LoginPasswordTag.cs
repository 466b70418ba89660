/*
 * Wraps the tag string that ApplicationPage compares against requested password tags.
 */
namespace CableAssembly.Passwords
{
    public class LoginPasswordTag(string loginPasswordTag)
    {
        public string Tag { get; private set; } = loginPasswordTag;
    }
}
