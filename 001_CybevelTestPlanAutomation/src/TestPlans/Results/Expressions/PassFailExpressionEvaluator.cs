using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Expressive;
using NGettext;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results.Expressions
{
    /// <inheritdoc />
    public class PassFailExpressionEvaluator : IPassFailExpressionEvaluator
    {
        private readonly ResultToExpressionTextConverter resultToExpressionTextConverter;

        /// <inheritdoc />
        public PassFailExpressionEvaluator()
        {
            resultToExpressionTextConverter = new ResultToExpressionTextConverter();
        }

        /// <inheritdoc />
        public async Task<PassFailExpressionResult> EvaluateAsync(IEnumerable<IReadingResult> results, PassFailExpression passFailExpression, string? inputLength = null)
        {
            // Initialize bool as true (unless overwritten by an expression that is simple enough)
            var passed = true;

            // The expression text is rewritten step by step below; the stored expression is left
            // unchanged.
            var expression = passFailExpression.Expression;

            // The input length, if specified, must be a number
            if (inputLength != null && !double.TryParse(inputLength, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new ArgumentException("Input length must be a valid number.");
            }

            // If input length was specified, replace {length} with the value
            if (inputLength != null)
            {
                // Find each match of something in curly braces
                var matches = Regex.Matches(expression, @"{[^}]*}");
                // If the curly braced text contains length, replace the contents (including the braces) with the input length value
                var lengthMatches = matches.Cast<Match>().Where(match => match.Value.Contains("length"));
                foreach (var match in lengthMatches)
                {
                    // Parentheses keep a negative or exponent-form length from binding to
                    // neighbouring operators.
                    expression = expression.Replace(match.Value, "(" + inputLength + ")");
                }
            }

            // Replace each expression variable with the corresponding value
            var expressionVariableMatches = Regex.Matches(expression, @"{[^}]*}");

            // First throws if a braced variable has no matching result.
            var matchedResults = expressionVariableMatches.Cast<Match>().
                Select(match => results.First(result => match.Value == resultToExpressionTextConverter.Convert(result, neverFlip: true)));

            foreach (var matchedResult in matchedResults)
            {
                // The sequence is lazy, so each enumeration repeats the lookups; replacement text
                // must match the converter output exactly.
                expression = expression.Replace(resultToExpressionTextConverter.Convert(matchedResult, neverFlip: true), "(" + matchedResult.Reading.Value.ToString(CultureInfo.InvariantCulture) + ")");
            }

            // If possible, use the simple method of evaluating the expression
            var splitExpression = Regex.Split(expression, "(<=|>=|<|>)");

            // With parentheses around substituted values, simple parsing mostly fails and the full
            // evaluator is used.
            if (double.TryParse(splitExpression[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lhs) &&
                double.TryParse(splitExpression[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double rhs))
            {
                switch (splitExpression[1])
                {
                    case "<=":
                        passed = lhs <= rhs;
                        break;
                    case "<":
                        passed = lhs < rhs;
                        break;
                    case ">":
                        passed = lhs > rhs;
                        break;
                    case ">=":
                        passed = lhs >= rhs;
                        break;
                }
            }
            else
            {
                // It is not possible to use the simple method, so use the full capability of the Expressive library that is kind of slow
                var evaluationCompletionSource = new TaskCompletionSource<bool>();
                // Options are passed as a raw enum value.
                var expressive = new Expression(expression, (ExpressiveOptions)16);

                // Adds ^ as exponent.
                expressive.RegisterOperator(new PowerOperator(), true);

                // The callback result is awaited through a completion source.
                expressive.EvaluateAsync<bool>((expressionText, result) => { evaluationCompletionSource.SetResult(result); });

                passed = await evaluationCompletionSource.Task;
            }

            // Make sure to set the advanced specifications passed flag to false if a result of this expression failed
            if (!passed && matchedResults.All(result => result is TestReadingResult))
            {
                foreach (TestReadingResult testResult in matchedResults.Cast<TestReadingResult>())
                {
                    testResult.SetAdvancedSpecificationPassed(false);
                }
            }

            // Only the final boolean is kept; the rewritten expression is discarded.
            return new PassFailExpressionResult(passFailExpression, passed);
        }
    }
}
