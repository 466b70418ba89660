// Stand-in for Expressive.Context of the Expressive expression library (package ExpressiveParser, not served).
using System.Diagnostics.CodeAnalysis;
using Expressive.Operators;
using Expressive.Operators.Arithmetic;
using Expressive.Operators.Logical;

namespace Expressive;

/// <summary>
/// The parsing context of an <see cref="Expression"/>: its options and the operators it knows by tag.
/// </summary>
public sealed class Context
{
    private readonly StringComparison tagComparison;
    private readonly Dictionary<string, IOperator> operators;

    internal Context(ExpressiveOptions options)
    {
        tagComparison = options.HasFlag(ExpressiveOptions.IgnoreCaseForParsing) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        operators = new Dictionary<string, IOperator>(StringComparer.FromComparison(tagComparison));
        foreach (var op in ArithmeticOperators.Create().Concat(LogicalOperators.Create()))
        {
            RegisterOperator(op, force: false);
        }
    }

    /// <summary>
    /// Registers <paramref name="op"/> under each of its tags; <paramref name="force"/> replaces an operator already registered under a tag.
    /// </summary>
    internal void RegisterOperator(IOperator op, bool force)
    {
        foreach (var tag in op.Tags)
        {
            if (!force && operators.ContainsKey(tag))
            {
                throw new InvalidOperationException($"An operator with the tag '{tag}' is already registered.");
            }

            operators[tag] = op;
        }
    }

    /// <summary>
    /// Looks up the operator registered under <paramref name="tag"/>.
    /// </summary>
    internal bool TryGetOperator(string tag, [MaybeNullWhen(false)] out IOperator op)
    {
        return operators.TryGetValue(tag, out op);
    }

    /// <summary>
    /// Gets the length of the longest operator tag that starts at <paramref name="index"/> of <paramref name="text"/>, or 0 if none does.
    /// </summary>
    internal int LongestTagAt(string text, int index)
    {
        return operators.Keys.Where(tag => text.AsSpan(index).StartsWith(tag, tagComparison)).Select(tag => tag.Length).DefaultIfEmpty().Max();
    }
}
