// Stand-in for the string Increment/Decrement extensions of the maker's core library (Cybevel.Core.Utility).
using Cybevel.Field;

namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Steps serial numbers and labels through the trailing number, as <see cref="IncrementableField"/> does
    /// ("A-007" → "A-008", zero padding kept); a text without a trailing number stays as it is.
    /// </summary>
    public static class StringExtensions
    {
        public static string Increment(this string value)
        {
            return new IncrementableField { bAutoIncrement = true, Text = value }.NextLabel();
        }

        public static string Decrement(this string value)
        {
            return new IncrementableField { bAutoIncrement = true, Text = value }.PreviousLabel();
        }
    }
}
