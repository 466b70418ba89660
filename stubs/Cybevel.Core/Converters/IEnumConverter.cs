// Stand-in for Cybevel.Core.Converters.IEnumConverter<T> of the maker's core library.
namespace Cybevel.Core.Converters
{
    /// <summary>
    /// Converts between an enum and its string form, such as an instrument keyword.
    /// </summary>
    public interface IEnumConverter<T> where T : Enum
    {
        /// <exception cref="ArgumentException">The value has no matching enum member.</exception>
        T ToEnum(string value);

        string ToString(T value);
    }
}
