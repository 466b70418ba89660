// Stand-in for Expressive.Operators.IOperator of the Expressive expression library (package ExpressiveParser, not served).
using Expressive.Expressions;

namespace Expressive.Operators;

/// <summary>
/// An operator that the parser recognises by its tags.
/// </summary>
public interface IOperator
{
    /// <summary>
    /// Gets the texts that select this operator.
    /// </summary>
    IEnumerable<string> Tags { get; }

    /// <summary>
    /// Builds the expression for this operator.
    /// </summary>
    /// <param name="previousToken">The token before the operator.</param>
    /// <param name="expressions">The operands: two for a binary use, one for a unary use.</param>
    /// <param name="context">The parsing context.</param>
    /// <returns>The expression.</returns>
    IExpression BuildExpression(Token previousToken, IExpression[] expressions, Context context);

    /// <summary>
    /// Gets how tightly the operator binds between two operands; higher binds tighter.
    /// </summary>
    /// <param name="previousToken">The token before the operator.</param>
    OperatorPrecedence GetPrecedence(Token previousToken);
}
