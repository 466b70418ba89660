namespace CableAssembly.Exceptions;

/// <summary>
/// The exception that is thrown when a label printer was not found.
/// </summary>
class PrinterNotFoundException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="PrinterNotFoundException"/>.
    /// </summary>
    public PrinterNotFoundException()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="PrinterNotFoundException"/>.
    /// </summary>
    public PrinterNotFoundException(string message)
    : base(message)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="PrinterNotFoundException"/>.
    /// </summary>
    public PrinterNotFoundException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
