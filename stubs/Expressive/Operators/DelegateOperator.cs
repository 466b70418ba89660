// Stand-in for the built-in operators of the Expressive expression library (package ExpressiveParser, not served).
using System.Globalization;
using Expressive.Expressions;
using Expressive.Expressions.Binary;

namespace Expressive.Operators;

/// <summary>
/// A built-in operator with one tag whose binary and/or unary result a delegate computes.
/// </summary>
internal sealed class DelegateOperator(
    string tag,
    OperatorPrecedence precedence,
    Func<object?, Func<object?>, object?>? binary,
    Func<object?, object?>? unary = null) : OperatorBase
{
    /// <inheritdoc />
    public override IEnumerable<string> Tags => [tag];

    /// <summary>
    /// Creates an operator on numbers: the operands are converted to <see cref="double"/>.
    /// </summary>
    internal static DelegateOperator Numeric(string tag, OperatorPrecedence precedence, Func<double, double, object> binary, Func<double, object>? unary = null)
    {
        return new DelegateOperator(
            tag,
            precedence,
            (lhs, rhs) => binary(ToDouble(lhs), ToDouble(rhs())),
            unary is null ? null : operand => unary(ToDouble(operand)));
    }

    /// <inheritdoc />
    public override IExpression BuildExpression(Token previousToken, IExpression[] expressions, Context context)
    {
        if (expressions.Length == 2 && binary is not null)
        {
            return new DelegateBinaryExpression(expressions[0], expressions[1], context, binary);
        }

        if (expressions.Length == 1 && unary is not null)
        {
            return new UnaryExpression(expressions[0], unary);
        }

        throw new FormatException($"The operator '{tag}' cannot take {expressions.Length} operand(s) (after '{previousToken.Text}').");
    }

    /// <inheritdoc />
    public override OperatorPrecedence GetPrecedence(Token previousToken)
    {
        return precedence;
    }

    private static double ToDouble(object? value)
    {
        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }
}
