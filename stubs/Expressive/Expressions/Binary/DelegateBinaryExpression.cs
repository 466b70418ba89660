// Stand-in for the built-in binary expressions (arithmetic, comparison, logic) of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Expressions.Binary;

/// <summary>
/// A binary expression whose result a delegate computes from the left result and a function that evaluates the right side
/// (so that <c>&amp;&amp;</c> and <c>||</c> can skip it).
/// </summary>
internal sealed class DelegateBinaryExpression(IExpression lhs, IExpression rhs, Context context, Func<object?, Func<object?>, object?> apply)
    : BinaryExpressionBase(lhs, rhs, context)
{
    /// <inheritdoc />
    protected override object? EvaluateImpl(object? lhsResult, IExpression rightHandSide, IDictionary<string, object?>? variables)
    {
        return apply(lhsResult, () => rightHandSide.Evaluate(variables));
    }
}
