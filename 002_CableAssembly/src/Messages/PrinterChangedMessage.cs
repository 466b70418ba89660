using Cybevel.TestPlanAutomation.Peripherals;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the printer changes.
    /// </summary>
    /// <param name="newPrinter">The new printer.</param>
    internal class PrinterChangedMessage
    {
        /// <summary>
        /// The printer is stored as given, without a null check, and cannot be replaced afterwards.
        /// </summary>
        public PrinterChangedMessage(IPrinter newPrinter)
        {
            NewPrinter = newPrinter;
        }

        /// <summary>
        /// Gets the new printer.
        /// </summary>
        public IPrinter NewPrinter { get; private set; }
    }
}
