// Stand-in for the parser inside Expressive.Expression of the Expressive expression library (package ExpressiveParser, not served).
using System.Globalization;
using System.Text.RegularExpressions;
using Expressive.Expressions;
using Expressive.Operators;

namespace Expressive;

/// <summary>
/// Turns expression text into an <see cref="IExpression"/> tree: invariant-culture numbers, parentheses, and the operators of a
/// <see cref="Context"/> bound by their precedence (left to right when equal); an operator in front of an operand is unary.
/// </summary>
internal sealed partial class Parser
{
    private readonly Context context;
    private readonly List<Token> tokens = [];
    private int position;

    private Parser(string text, Context context)
    {
        this.context = context;
        for (var index = 0; index < text.Length;)
        {
            if (char.IsWhiteSpace(text[index]))
            {
                index++;
                continue;
            }

            var length = TokenLengthAt(text, index);
            if (length == 0)
            {
                throw new FormatException($"Unrecognised text at position {index}: '{text[index..]}'.");
            }

            tokens.Add(new Token(text.Substring(index, length), index));
            index += length;
        }
    }

    /// <summary>
    /// Parses <paramref name="text"/> with the operators of <paramref name="context"/>.
    /// </summary>
    /// <exception cref="FormatException">The text is not a well-formed expression.</exception>
    internal static IExpression Parse(string text, Context context)
    {
        var parser = new Parser(text, context);
        var expression = parser.ParseBinary(0);
        if (parser.position < parser.tokens.Count)
        {
            throw Unexpected(parser.tokens[parser.position]);
        }

        return expression;
    }

    [GeneratedRegex(@"\G(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?")]
    private static partial Regex NumberPattern();

    private static FormatException Unexpected(Token token)
    {
        return new FormatException($"Unexpected '{token.Text}' at position {token.StartIndex}.");
    }

    /// <summary>
    /// Only parentheses, numbers and operator tags become tokens in this stub, so variables in
    /// square brackets, function calls and strings, which the Expressive library parses, make the
    /// constructor throw a FormatException here.
    /// </summary>
    private int TokenLengthAt(string text, int index)
    {
        if (text[index] is '(' or ')')
        {
            return 1;
        }

        var number = NumberPattern().Match(text, index);
        return number.Success ? number.Length : context.LongestTagAt(text, index);
    }

    private IExpression ParseBinary(int minimumPrecedence)
    {
        var expression = ParseOperand();
        while (position < tokens.Count && context.TryGetOperator(tokens[position].Text, out var op))
        {
            var previousToken = tokens[position - 1];
            var precedence = (int)op.GetPrecedence(previousToken);
            if (precedence < minimumPrecedence)
            {
                break;
            }

            position++;
            expression = op.BuildExpression(previousToken, [expression, ParseBinary(precedence + 1)], context);
        }

        return expression;
    }

    private IExpression ParseOperand()
    {
        if (position == tokens.Count)
        {
            throw new FormatException("Unexpected end of expression.");
        }

        var previousToken = position > 0 ? tokens[position - 1] : Token.Start;
        var token = tokens[position++];
        if (token.Text == "(")
        {
            var inner = ParseBinary(0);
            if (position == tokens.Count || tokens[position].Text != ")")
            {
                throw new FormatException($"Missing ')' for the '(' at position {token.StartIndex}.");
            }

            position++;
            return inner;
        }

        if (context.TryGetOperator(token.Text, out var op))
        {
            return op.BuildExpression(previousToken, [ParseBinary((int)OperatorPrecedence.Unary)], context);
        }

        if (double.TryParse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        {
            return new ConstantExpression(number);
        }

        throw Unexpected(token);
    }
}
