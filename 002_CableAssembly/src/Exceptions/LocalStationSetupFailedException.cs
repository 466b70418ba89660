namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when loading a local station from the local file system failed.
/// </summary>
class LocalStationSetupFailedException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="LocalStationSetupFailedException"/>.
    /// </summary>
    public LocalStationSetupFailedException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="LocalStationSetupFailedException"/>.
    /// </summary>
    public LocalStationSetupFailedException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="LocalStationSetupFailedException"/>.
    /// </summary>
    public LocalStationSetupFailedException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
