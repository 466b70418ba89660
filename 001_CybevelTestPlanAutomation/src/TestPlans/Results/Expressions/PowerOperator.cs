using System.Collections.Generic;
using Expressive;
using Expressive.Expressions;
using Expressive.Operators;
using Expressive.Operators.Arithmetic;
using Expressive.Operators.Logical;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Expressions
{
    /// <summary>
    /// Registered by the evaluator so "^" means exponent, e.g. 2^3 gives 8.
    /// </summary>
    internal class PowerOperator : OperatorBase
    {

        private readonly string[] tags;

        public PowerOperator()
        {
            // The single tag "^" is the only text that selects this operator.
            this.tags = new string[] { "^" };
        }

        /// <summary>
        /// Gets the textual tags this instance represents.
        /// </summary>
        public override IEnumerable<string> Tags
        {
            get
            {
                return this.tags;
            }
        }

        /// <summary>
        /// Builds the expression to use when this operator is encountered in the source stream.
        /// </summary>
        /// <param name="previousToken">The previous token used to help determine the expression to create.</param>
        /// <param name="expressions">The compiled expressions.</param>
        /// <param name="context">The context.</param>
        /// <returns>An <see cref="T:Expressive.Expressions.IExpression"/> that represents the provided operator.</returns>
        public override IExpression BuildExpression(Token previousToken, IExpression[] expressions, Context context)
        {
            // Uses the first two compiled expressions as base and exponent.
            return new PowerExpression(expressions[0], expressions[1], context);
        }

        /// <summary>
        /// Gets the Operator Precedence, used during expression parsing.
        /// </summary>
        /// <param name="previousToken">The previous token used to help determine the precedence of the operator.</param>
        public override OperatorPrecedence GetPrecedence(Token previousToken)
        {
            // Precedence is given as a raw enum value and decides how ^ binds against other
            // operators.
            return (OperatorPrecedence)20;
        }
    }
}
