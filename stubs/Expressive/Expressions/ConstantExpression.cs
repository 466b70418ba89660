// Stand-in for Expressive.Expressions.ConstantValueExpression of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Expressions;

/// <summary>
/// A literal value of an expression.
/// </summary>
internal sealed class ConstantExpression(object? value) : IExpression
{
    /// <inheritdoc />
    public object? Evaluate(IDictionary<string, object?>? variables)
    {
        return value;
    }
}
