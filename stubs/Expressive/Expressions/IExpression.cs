// Stand-in for Expressive.Expressions.IExpression of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Expressions;

/// <summary>
/// A parsed expression, or part of one, that can be evaluated.
/// </summary>
public interface IExpression
{
    /// <summary>
    /// Evaluates the expression.
    /// </summary>
    /// <param name="variables">The variables to use for the evaluation.</param>
    /// <returns>The result: a <see cref="double"/> for arithmetic, a <see cref="bool"/> for comparisons and logic.</returns>
    object? Evaluate(IDictionary<string, object?>? variables);
}
