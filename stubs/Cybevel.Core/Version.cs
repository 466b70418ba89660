// Stand-in for Cybevel.Version of the maker's core library: a firmware or server version such as "02.03.00".
namespace Cybevel
{
    /// <summary>
    /// A firmware or server version, kept in the form it was given ("02.03.00").
    /// </summary>
    public class Version
    {
        private readonly string text;

        public Version(string version)
        {
            text = version.Trim();
        }

        public static Version Parse(string version) => new Version(version);

        public override string ToString() => text;
    }
}
