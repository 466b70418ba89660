/*
 * Looks up an installed print queue on the local print server by its exact name. It returns null
 * when no name is given and throws a PrinterNotFoundException with a localized message when no
 * queue matches.
 */
using CableAssembly.Exceptions;
using Cybevel.Core.Localization;
using System.Linq;
using System.Printing;

namespace CableAssembly.Models.Stations
{
    internal class PrinterResolver
    {
        private readonly ICatalogProvider catalogProvider;

        public PrinterResolver(ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
        }

        public PrintQueue ResolvePrinterByName(string printerName)
        {
            var printServer = new LocalPrintServer();

            if (printerName == null)
                return null;
            else
            {
                // String equality is used, so the match is case-sensitive and the first queue with
                // that exact name is taken.
                PrintQueue? printer = printServer.GetPrintQueues().FirstOrDefault(printerToEvaluate => printerToEvaluate.Name == printerName);

                if (printer == null)
                {
                    throw new PrinterNotFoundException(catalogProvider.CurrentCatalog.GetString("Printer server has no printer with name {0}.", printerName));
                }
                else
                {
                    return printer;
                }
            }
        }
    }
}
