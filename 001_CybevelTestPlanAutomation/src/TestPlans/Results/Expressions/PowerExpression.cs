using Expressive.Expressions;
using Expressive.Expressions.Binary;
using System;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Expressions
{
    /// <summary>
    /// Allows the Expressive library to use the ^ operator to represent exponents.
    /// </summary>
    /// <seealso cref="Expressive.Expressions.Binary.BinaryExpressionBase" />
    internal class PowerExpression : BinaryExpressionBase
    {
        /// <summary>
        /// Left and right operands are built by PowerOperator from the parsed tokens.
        /// </summary>
        public PowerExpression(IExpression lhs, IExpression rhs, Expressive.Context context)
            : base(lhs, rhs, context)
        {
        }

        /// <summary>
        /// When overridden in a derived class, provides the actual implementation for the expression evaluation.
        /// </summary>
        /// <param name="lhsResult">The evaluated result of the <see cref="P:Expressive.Expressions.Binary.BinaryExpressionBase.LeftHandSide" /> expression.</param>
        /// <param name="rightHandSide">The right hand side expression, which can be evaluated if required.</param>
        /// <param name="variables">The variables to use for the expression evaluation.</param>
        /// <returns>
        /// A reference to the evaluated result of the current expression.
        /// </returns>
        protected override object? EvaluateImpl(object? lhsResult, IExpression rightHandSide, IDictionary<string, object?>? variables)
        {
            // Both sides become doubles, so 2^0.5 gives about 1.414; non-numeric operands throw
            // from Convert.
            return Math.Pow(Convert.ToDouble(lhsResult), Convert.ToDouble(rightHandSide.Evaluate(variables)));
        }
    }
}
