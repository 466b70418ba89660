// Stand-in for the arithmetic operators of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Operators.Arithmetic;

/// <summary>
/// The built-in arithmetic operators: <c>+ - * /</c>, with unary <c>+</c> and <c>-</c>.
/// </summary>
internal static class ArithmeticOperators
{
    /// <summary>
    /// Creates the operators.
    /// </summary>
    internal static IEnumerable<IOperator> Create()
    {
        return
        [
            DelegateOperator.Numeric("+", OperatorPrecedence.Additive, (lhs, rhs) => lhs + rhs, operand => operand),
            DelegateOperator.Numeric("-", OperatorPrecedence.Additive, (lhs, rhs) => lhs - rhs, operand => -operand),
            DelegateOperator.Numeric("*", OperatorPrecedence.Multiplicative, (lhs, rhs) => lhs * rhs),
            DelegateOperator.Numeric("/", OperatorPrecedence.Multiplicative, (lhs, rhs) => lhs / rhs),
        ];
    }
}
