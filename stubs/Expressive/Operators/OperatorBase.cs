// Stand-in for Expressive.Operators.OperatorBase of the Expressive expression library (package ExpressiveParser, not served).
using Expressive.Expressions;

namespace Expressive.Operators;

/// <summary>
/// Base of the operators, built-in and custom.
/// </summary>
public abstract class OperatorBase : IOperator
{
    /// <inheritdoc />
    public abstract IEnumerable<string> Tags { get; }

    /// <inheritdoc />
    public abstract IExpression BuildExpression(Token previousToken, IExpression[] expressions, Context context);

    /// <inheritdoc />
    public abstract OperatorPrecedence GetPrecedence(Token previousToken);
}
