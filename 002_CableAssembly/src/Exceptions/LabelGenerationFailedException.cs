namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when labels cannot be generated.
/// </summary>
class LabelGenerationFailedException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="LabelGenerationFailedException"/>.
    /// </summary>
    public LabelGenerationFailedException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="LabelGenerationFailedException"/>.
    /// </summary>
    public LabelGenerationFailedException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="LabelGenerationFailedException"/>.
    /// </summary>
    public LabelGenerationFailedException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
