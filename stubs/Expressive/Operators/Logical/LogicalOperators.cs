// Stand-in for the logical and relational operators of the Expressive expression library (package ExpressiveParser, not served).
using System.Globalization;

namespace Expressive.Operators.Logical;

/// <summary>
/// The built-in operators with a <see cref="bool"/> result: <c>&lt; &lt;= &gt; &gt;= == !=</c> on numbers, and
/// <c>&amp;&amp; || !</c> (<c>&amp;&amp;</c> and <c>||</c> skip the right side when the left decides).
/// </summary>
internal static class LogicalOperators
{
    /// <summary>
    /// Creates the operators.
    /// </summary>
    internal static IEnumerable<IOperator> Create()
    {
        return
        [
            DelegateOperator.Numeric("<", OperatorPrecedence.Relational, (lhs, rhs) => lhs < rhs),
            DelegateOperator.Numeric("<=", OperatorPrecedence.Relational, (lhs, rhs) => lhs <= rhs),
            DelegateOperator.Numeric(">", OperatorPrecedence.Relational, (lhs, rhs) => lhs > rhs),
            DelegateOperator.Numeric(">=", OperatorPrecedence.Relational, (lhs, rhs) => lhs >= rhs),
            DelegateOperator.Numeric("==", OperatorPrecedence.Equality, (lhs, rhs) => lhs == rhs),
            DelegateOperator.Numeric("!=", OperatorPrecedence.Equality, (lhs, rhs) => lhs != rhs),
            new DelegateOperator("&&", OperatorPrecedence.And, (lhs, rhs) => ToBoolean(lhs) && ToBoolean(rhs())),
            new DelegateOperator("||", OperatorPrecedence.Or, (lhs, rhs) => ToBoolean(lhs) || ToBoolean(rhs())),
            new DelegateOperator("!", OperatorPrecedence.Unary, null, operand => !ToBoolean(operand)),
        ];
    }

    private static bool ToBoolean(object? value)
    {
        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }
}
