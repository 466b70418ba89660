namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when a connection to a database failed.
/// </summary>
class DatabaseConnectionFailedException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="DatabaseConnectionFailedException"/>.
    /// </summary>
    public DatabaseConnectionFailedException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="DatabaseConnectionFailedException"/>.
    /// </summary>
    public DatabaseConnectionFailedException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="DatabaseConnectionFailedException"/>.
    /// </summary>
    public DatabaseConnectionFailedException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
