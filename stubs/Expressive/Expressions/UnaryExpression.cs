// Stand-in for the unary expressions (minus, plus, not) of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Expressions;

/// <summary>
/// An operator applied to the evaluated result of a single operand.
/// </summary>
internal sealed class UnaryExpression(IExpression operand, Func<object?, object?> apply) : IExpression
{
    /// <inheritdoc />
    public object? Evaluate(IDictionary<string, object?>? variables)
    {
        return apply(operand.Evaluate(variables));
    }
}
