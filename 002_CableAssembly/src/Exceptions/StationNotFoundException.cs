namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when a station is not registered with a database.
/// </summary>
class StationNotFoundException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="StationNotFoundException"/>.
    /// </summary>
    public StationNotFoundException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="StationNotFoundException"/>.
    /// </summary>
    public StationNotFoundException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="StationNotFoundException"/>.
    /// </summary>
    public StationNotFoundException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
