namespace CableAssembly.Results;

/// <summary>
/// State of one polarity row.
/// </summary>
enum EPolarityResultStatus
{
    /// <summary>
    /// Not tested yet.
    /// </summary>
    None,

    /// <summary>
    /// Being tested now.
    /// </summary>
    ActiveTesting,

    /// <summary>
    /// The channel reached the expected detector.
    /// </summary>
    Passed,

    /// <summary>
    /// The channel did not reach the expected detector.
    /// </summary>
    Failed
}
