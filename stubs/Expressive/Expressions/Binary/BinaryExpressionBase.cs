// Stand-in for Expressive.Expressions.Binary.BinaryExpressionBase of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Expressions.Binary;

/// <summary>
/// Base of the expressions with a left and a right operand: evaluates the left side and hands it, with the right side
/// still unevaluated, to <see cref="EvaluateImpl"/>.
/// </summary>
public abstract class BinaryExpressionBase : IExpression
{
    private readonly IExpression leftHandSide;
    private readonly IExpression rightHandSide;

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryExpressionBase"/> class.
    /// </summary>
    /// <param name="lhs">The left-hand operand.</param>
    /// <param name="rhs">The right-hand operand.</param>
    /// <param name="context">The context the expression was parsed in; evaluation here needs nothing from it.</param>
    protected BinaryExpressionBase(IExpression lhs, IExpression rhs, Context context)
    {
        leftHandSide = lhs;
        rightHandSide = rhs;
    }

    /// <inheritdoc />
    public object? Evaluate(IDictionary<string, object?>? variables)
    {
        return EvaluateImpl(leftHandSide.Evaluate(variables), rightHandSide, variables);
    }

    /// <summary>
    /// Computes the result of the expression.
    /// </summary>
    /// <param name="lhsResult">The evaluated left-hand operand.</param>
    /// <param name="rightHandSide">The right-hand operand, to evaluate if needed.</param>
    /// <param name="variables">The variables to use for the evaluation.</param>
    /// <returns>The result of the expression.</returns>
    protected abstract object? EvaluateImpl(object? lhsResult, IExpression rightHandSide, IDictionary<string, object?>? variables);
}
