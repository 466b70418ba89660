/*
 * Lets the user pick one of the local machine's print queues and apply it to the station. The
 * constructor loads the queues from a LocalPrintServer and preselects the first one.
 * RefreshPrintersCommand reloads the list from the same server. SelectPrinterCommand sets the
 * station printer and announces the station's resulting printer in a PrinterChangedMessage; on any
 * exception it logs to both loggers and shows a localized error dialog instead of rethrowing.
 */
using CableAssembly.Messages;
using CableAssembly.Models.Stations;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using System.Printing;
using System.Windows;

namespace CableAssembly.ViewModels;
internal class PrinterSelectionViewModel : ViewModelBase
{
    private readonly LocalStation station;
    private readonly LocalPrintServer localPrintServer;
    private PrintQueueCollection printers;
    private PrintQueue selectedPrinter;
    private readonly ICatalogProvider catalogProvider;
    private readonly IDialogService dialogService;
    private readonly ILogger<PrinterSelectionViewModel> logger;
    private readonly ILoggingService loggingService;
    private AsyncRelayCommand? selectPrinterCommand;
    private RelayCommand? refreshPrintersCommand;

    public PrinterSelectionViewModel(LocalStation station, ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService, ILogger<PrinterSelectionViewModel> logger)
    {
        this.station = station;
        this.catalogProvider = catalogProvider;
        this.dialogService = dialogService;
        this.loggingService = loggingService;
        this.logger = logger;

        localPrintServer = new LocalPrintServer();
        Printers = localPrintServer.GetPrintQueues();
        // FirstOrDefault leaves SelectedPrinter null when the machine has no print queues.
        SelectedPrinter = Printers.FirstOrDefault();
    }

    public override string Name => "Printer Selection";

    public PrintQueueCollection Printers
    {
        get => printers;
        private set => SetProperty(ref printers, value);
    }
    public PrintQueue SelectedPrinter
    {
        get => selectedPrinter;
        set => SetProperty(ref selectedPrinter, value);
    }

    /// <summary>
    /// The command is created on first access and reused after that, and its can-execute delegate
    /// always returns true.
    /// </summary>
    public AsyncRelayCommand SelectPrinterCommand => selectPrinterCommand ??= new AsyncRelayCommand(async () =>
    {
        try
        {
            station.SetPrinter(SelectedPrinter);
            // The message carries station.Printer rather than SelectedPrinter, so listeners see
            // whatever the station holds after SetPrinter.
            Messenger.Send(new PrinterChangedMessage(station.Printer));
        }
        catch (Exception ex)
        {
            // SelectedPrinter is null here if no printer is selected.
            logger.LogError(ex, "Could not set station printer. Printer: {printer}", SelectedPrinter?.Name);
            loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not set station printer. Error: {0}.", ex.Message));
            await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not set station printer."));
        }
    }, () => true);
    public RelayCommand RefreshPrintersCommand => refreshPrintersCommand ??= new RelayCommand(() =>
    {
        // Only the list is replaced; SelectedPrinter keeps its previous queue object even if that
        // queue is missing from the new collection.
        Printers = localPrintServer.GetPrintQueues();
    }, () => true);
}
