using CableAssembly.Models.Stations;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Presentation;
using Cybevel.TestPlanAutomation.Stations;

namespace CableAssembly.ViewModels.Factories
{
    /// <summary>
    /// Printer Selection Factory
    /// </summary>
    internal class PrinterSelectionFactory
    {
        private readonly IDialogService dialogService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<PrinterSelectionViewModel> logger;
        private readonly ICatalogProvider catalogProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterSelectionFactory"/> class.
        /// </summary>
        /// <param name="catalogProvider">The catalog provider.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="logger">The logger.</param>
        public PrinterSelectionFactory(ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService, ILogger<PrinterSelectionViewModel> logger)
        {
            this.catalogProvider = catalogProvider;
            this.dialogService = dialogService;
            this.loggingService = loggingService;
            this.logger = logger;
        }

        /// <summary>
        /// Creates a printer selection view model.
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public PrinterSelectionViewModel CreatePrinterSelectionViewModel(IStation station)
        {
            // Only local stations get a printer selection; other stations get null, which callers
            // must accept.
            if (station is LocalStation localStation)
            {
                return new PrinterSelectionViewModel(localStation, catalogProvider, dialogService, loggingService, logger);
            }
            return null;
        }
    }
}
