// Stand-in for Expressive.ExpressiveOptions of the Expressive expression library (package ExpressiveParser, not served).
namespace Expressive;

/// <summary>
/// Options that change how an <see cref="Expression"/> is parsed.
/// </summary>
[Flags]
public enum ExpressiveOptions
{
    /// <summary>
    /// Operator tags match regardless of letter case.
    /// </summary>
    IgnoreCaseForParsing = 16,
}
