// Stand-in for Expressive.Operators.OperatorPrecedence of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive.Operators;

/// <summary>
/// How tightly an operator binds; higher binds tighter. The values follow the library's numbering, so a custom operator
/// that returns 20 binds tighter than <see cref="Multiplicative"/> and looser than <see cref="Unary"/>.
/// </summary>
public enum OperatorPrecedence
{
    /// <summary><c>||</c>.</summary>
    Or = 1,

    /// <summary><c>&amp;&amp;</c>.</summary>
    And = 2,

    /// <summary><c>==</c> and <c>!=</c>.</summary>
    Equality = 6,

    /// <summary><c>&lt;</c>, <c>&lt;=</c>, <c>&gt;</c> and <c>&gt;=</c>.</summary>
    Relational = 8,

    /// <summary><c>+</c> and <c>-</c>.</summary>
    Additive = 15,

    /// <summary><c>*</c> and <c>/</c>.</summary>
    Multiplicative = 17,

    /// <summary>An operator in front of its operand: <c>-</c>, <c>+</c> and <c>!</c>.</summary>
    Unary = 21,
}
