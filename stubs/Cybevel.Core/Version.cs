// Stand-in for Cybevel.Version of the maker's core library: a firmware or server version such as "02.03.00".
namespace Cybevel
{
    /// <summary>
    /// A firmware or server version, kept in the form it was given ("02.03.00") and compared part by part.
    /// </summary>
    public class Version : IComparable<Version>
    {
        private readonly string text;
        private readonly int[] parts;

        /// <summary>
        /// Parses a version of dot-separated numbers.
        /// </summary>
        /// <exception cref="FormatException">A part is not a number.</exception>
        public Version(string version)
        {
            text = version.Trim();
            parts = text.Split('.').Select(int.Parse).ToArray();
        }

        public static Version Parse(string version) => new Version(version);

        public int CompareTo(Version? other)
        {
            if (other is null)
            {
                return 1;
            }

            for (int i = 0; i < Math.Max(parts.Length, other.parts.Length); i++)
            {
                int compared = (i < parts.Length ? parts[i] : 0).CompareTo(i < other.parts.Length ? other.parts[i] : 0);
                if (compared != 0)
                {
                    return compared;
                }
            }

            return 0;
        }

        public override string ToString() => text;
    }
}
