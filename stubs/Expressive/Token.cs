// Stand-in for Expressive.Token of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive;

/// <summary>
/// A piece of expression text: a number, a parenthesis or an operator tag.
/// </summary>
public sealed class Token
{
    internal Token(string text, int startIndex)
    {
        Text = text;
        StartIndex = startIndex;
    }

    /// <summary>
    /// Gets the empty token that stands before the first token of an expression.
    /// </summary>
    internal static Token Start { get; } = new(string.Empty, 0);

    /// <summary>
    /// Gets the text of the token.
    /// </summary>
    internal string Text { get; }

    /// <summary>
    /// Gets the position of the token in the expression text.
    /// </summary>
    internal int StartIndex { get; }
}
