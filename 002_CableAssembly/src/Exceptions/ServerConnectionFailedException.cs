namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when a server connection failed.
/// </summary>
class ServerConnectionFailedException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="ServerConnectionFailedException"/>.
    /// </summary>
    public ServerConnectionFailedException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="ServerConnectionFailedException"/>.
    /// </summary>
    public ServerConnectionFailedException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="ServerConnectionFailedException"/>.
    /// </summary>
    public ServerConnectionFailedException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
