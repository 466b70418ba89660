namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when a station initialization failed.
/// </summary>
class StationInitializationFailedException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="StationInitializationFailedException"/>.
    /// </summary>
    public StationInitializationFailedException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="StationInitializationFailedException"/>.
    /// </summary>
    public StationInitializationFailedException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="StationInitializationFailedException"/>.
    /// </summary>
    public StationInitializationFailedException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
