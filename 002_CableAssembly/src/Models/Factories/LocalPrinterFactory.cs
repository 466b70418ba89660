using CableAssembly.Models.Peripherals;
using System.Printing;

namespace CableAssembly.Models.Factories
{
    /// <summary>
    /// <see cref="LocalPrinter"/> factory
    /// </summary>
    internal class LocalPrinterFactory
    {
        /// <summary>
        /// The print application path is fixed at construction and passed to every printer this
        /// factory creates. Callers only supply the queue.
        /// </summary>
        private readonly string printApplicationPath;

        /// <summary>
        /// <see cref="LocalPrinterFactory"/> constructor.
        /// </summary>
        /// <param name="printApplicationPath">Print application file path</param>
        public LocalPrinterFactory(string printApplicationPath)
        {
            this.printApplicationPath = printApplicationPath;
        }

        /// <summary>
        /// Creates a new <see cref="LocalPrinter"/> instance.
        /// </summary>
        /// <param name="printer">Print queue reference</param>
        /// <returns>New <see cref="LocalPrinter"/> instance</returns>
        public LocalPrinter CreateLocalPrinter(PrintQueue printer)
        {
            // Each call returns a new printer; nothing is cached, so the same queue still gives
            // separate instances.
            return new LocalPrinter(printer, printApplicationPath);
        }
    }
}
