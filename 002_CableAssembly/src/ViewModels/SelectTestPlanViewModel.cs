using CableAssembly.Messages;
using CableAssembly.Messages.Refresh;
using CableAssembly.Models;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Testing;
using CableAssembly.Adapters;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.Exceptions;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CableAssembly.ViewModels;

/// <summary>
/// The select test plan view model for cable assembly.
/// </summary>
internal class SelectTestPlanViewModel : ViewModelBase
{
    #region Fields
    private IReadOnlyList<TestPlanRecord> testPlans;
    private TestPlanRecord selectedTestPlan;
    private string filter; // users search term

    private readonly ICatalogProvider catalogProvider;
    private readonly ILoggingService loggingService;
    private readonly ILogger<SelectTestPlanViewModel> logger;
    private readonly IDialogService dialogService;
    private readonly Server server;
    private readonly TestStation testStation;
    private readonly OperationsCoordinator operationsCoordinator;
    private readonly ITest test;
    private bool refreshingTestPlans;
    private bool retrievingTestPlan;
    private bool backAvailable;

    private AsyncRelayCommand selectTestPlanCommand;
    private AsyncRelayCommand refreshTestPlansCommand;
    private RelayCommand backCommand;
    private RelayCommand<FilterAdapter> filterTestPlanCommand;

    /// <summary>
    /// Whether to suppress refresh on next forward navigation
    /// </summary>
    bool suppressNavigationRefresh;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="SelectTestPlanViewModel"/>
    /// </summary>
    public SelectTestPlanViewModel(Server server,
        TestStation testStation,
        OperationsCoordinator operationsCoordinator,
        ITest test,
        ICatalogProvider catalogProvider,
        IDialogService dialogService,
        ILoggingService loggingService,
        ILogger<SelectTestPlanViewModel> logger)
        : base()
    {
        this.catalogProvider = catalogProvider;
        this.loggingService = loggingService;
        this.logger = logger;
        this.dialogService = dialogService;
        this.server = server;
        this.testStation = testStation;
        this.operationsCoordinator = operationsCoordinator;
        this.test = test;


        // The first forward navigation after construction skips the full refresh, so the page does
        // not refresh the server settings as soon as it is created; every later forward navigation
        // refreshes.
        suppressNavigationRefresh = true; // Suppress refresh on constructor forward navigation

        // init
        TestPlans = new List<TestPlanRecord>();
        // Left null until a ServerChangedMessage or ServerRefreshedMessage supplies the list,
        // which also keeps SelectTestPlanCommand disabled until then.
        SelectedTestPlan = null; // Set to null; only select a default test plan when server is connected.

        // Refresh test plans immediately when server changes.
        Messenger.Register<ServerChangedMessage>(this, (r, m) => ((SelectTestPlanViewModel)r).HandleServerChangedMessage(m));
        // A refresh keeps the current selection by UUID where it still exists, whereas a server
        // change always resets it to the first plan.
        Messenger.Register<ServerRefreshedMessage>(this, (r, m) => ((SelectTestPlanViewModel)r).HandleServerRefreshedMessage(m));
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the name that describes this page.
    /// </summary>
    public override string Name => "Select Test Plan";

    /// <summary>
    /// Test Plans; populated upon refresh.
    /// </summary>
    public IReadOnlyList<TestPlanRecord> TestPlans
    {
        get { return this.testPlans; }
        private set { SetProperty(ref testPlans, value); }
    }

    /// <summary>
    /// Filter for test plans
    /// </summary>
    public string Filter
    {
        get => this.filter;
        set { SetProperty(ref this.filter, value); }
    }

    /// <summary>
    /// The selected test plan. One or both of these options should be selected automatically on refresh.
    /// </summary>
    public TestPlanRecord SelectedTestPlan
    {
        get { return this.selectedTestPlan; }
        set
        {
            SetProperty(ref this.selectedTestPlan, value);
            // The command's can-execute depends on the selection being non-null, so the button
            // state has to be re-evaluated on every change.
            SelectTestPlanCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Whether back navigation is available from this page. Back navigation clears command test plan, thus it is not allowed if a command test plan is not set.
    /// </summary>
    public bool BackAvailable
    {
        get => this.backAvailable;
        private set { SetProperty(ref backAvailable, value); }
    }

    /// <summary>
    /// Whether the test plans are in the process of being refreshed. do not allow test plan changes during this time.
    /// </summary>
    public bool RefreshingTestPlans
    {
        get => this.refreshingTestPlans;
        private set
        {
            SetProperty(ref this.refreshingTestPlans, value);
            // Refresh is blocked while refreshing or retrieving, so both flags must notify this
            // command when they change.
            RefreshTestPlansCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Whether the selected test plan is in the process of being retrieved. do not allow refreshing during this time.
    /// </summary>
    public bool RetrievingTestPlan
    {
        get => this.retrievingTestPlan;
        private set
        {
            SetProperty(ref this.retrievingTestPlan, value);
            // Only RefreshTestPlansCommand is notified here, although SelectTestPlanCommand's
            // can-execute also reads this flag.
            RefreshTestPlansCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Command to sets the selected test plan to active.
    /// </summary>
    public AsyncRelayCommand SelectTestPlanCommand => this.selectTestPlanCommand ??= new(async () =>
    {
        try
        {
            RetrievingTestPlan = true;
            TestPlan testPlan = await this.server.GetTestPlanAsync(SelectedTestPlan);
            // Cleared before the change transaction is updated; every catch path clears it too, so
            // the refresh command is not left disabled after a failure.
            this.RetrievingTestPlan = false;

            // The fetched plan is applied only inside a change transaction; otherwise it is
            // retrieved and dropped.
            if (test.ChangeTransactionInProgress)
            {
                test.SetTestPlanForChangeTransaction(testPlan);
            }         
        }
        catch (InvalidTestPlanException ex)
        {
            RetrievingTestPlan = false;
            // InvalidTestPlanException gets its own dialog, which tells the operator to set a
            // polarity mapping on the server.
            await dialogService.ShowErrorAsync(ex.Message + Environment.NewLine + Environment.NewLine + "Please edit the test plan on XNS and select a polarity mapping.", "Invalid Test Plan");
        }
        catch (Exception ex)
        {
            RetrievingTestPlan = false;
            await dialogService.ShowErrorAsync(ex, "");
        }


    }, () => SelectedTestPlan != null && RetrievingTestPlan == false);

    public RelayCommand BackCommand => this.backCommand ??= new(() =>
    {
        // Cancelling the change transaction is the only effect here; the page itself does no
        // navigation.
        this.test.CancelChanges();
    }, () => true);

    /// <summary>
    /// Refresh the server settings (operations coordinator) in their entirety.
    /// </summary>
    public AsyncRelayCommand RefreshTestPlansCommand => this.refreshTestPlansCommand ??= new(async () =>
    {
        this.RefreshingTestPlans = true;
        // Started and finished messages are paired on both the success and failure paths, so
        // listeners always see an end to each refresh.
        Messenger.Send<RefreshStartedMessage>(new RefreshStartedMessage());

        try
        {
            //Refresh everything.
            await operationsCoordinator.FullRefreshAsync();

            // Cleared before the device warning dialog so that awaiting the operator does not keep
            // refresh disabled.
            this.RefreshingTestPlans = false;
            Messenger.Send<RefreshFinishedMessage>(new RefreshFinishedMessage());

            //Message if there are uninitialized devices.
            if (testStation.Station.Devices.Any(x => x.IsInitialized == false))
            {
                await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("One or more station devices are not connected!"), new List<string>() { catalogProvider.CurrentCatalog.GetString("OK") }, catalogProvider.CurrentCatalog.GetString("Warning!"));
            }
        }
        catch (Exception ex)
        {
            this.RefreshingTestPlans = false;

            logger.LogError(ex, "Could not refresh server settings.");
            loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not refresh server settings. Error: {0}.", ex.Message));
            Messenger.Send<RefreshFinishedMessage>(new RefreshFinishedMessage());
            await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not refresh server settings."), "");
        }
    }, () => this.RefreshingTestPlans == false && !RetrievingTestPlan);

    public RelayCommand<FilterAdapter> FilterTestPlanCommand => this.filterTestPlanCommand ??= new(filterAdapter =>
    {
        // An empty or null filter shows every plan.
        if (string.IsNullOrEmpty(Filter))
        {
            // If no search term. Don't filter at all.
            filterAdapter.SetFilterTestPlanResult(false);
        }
        else
        {
            // IndexOf returns index if greater than 0; returns -1 if not found. If it is found in the list, we want to show it.
            bool isFilteredOut = filterAdapter.TestPlan.Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) == -1;
            filterAdapter.SetFilterTestPlanResult(isFilteredOut);
        }
    }, filterAdapter =>
    {
        return true;
    });
    #endregion Properties

    #region Handlers

    /// <summary>
    /// Runs when navigating to a form (page or popup window). Can be navigating forward or navigating back. Not awaited. Takes cancellation token for time consuming processes.
    /// </summary>
    /// <param name="isForwardNavigation">True if we are navigating forward.</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>A Task containing the asynchronous operation.</returns>
    public override async Task HandleNavigatingToAsync(bool isForwardNavigation, System.Threading.CancellationToken cancellationToken = default)
    {

        await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
        // Back cancels the change transaction and so is offered only when a test plan is already
        // set.
        this.BackAvailable = test.TestPlan is not null;
        // Barcode handling is registered only while this page is shown and is removed again in
        // HandleNavigatingFromAsync.
        Messenger.Register<BarcodeScannedMessage>(this, (r, m) => ((SelectTestPlanViewModel)r).HandleBarcodeScannedMessage(m));

        if (isForwardNavigation)
        {
            // Each forward visit starts with no filter.
            Filter = string.Empty;

            if (suppressNavigationRefresh)
            {
                // Consumes the one-time suppression set in the constructor.
                suppressNavigationRefresh = false;
            }
            else
            {
                await RefreshTestPlansCommand.ExecuteAsync(null);
            }
        }
    }

    /// <summary>
    /// Runs when leaving a form (page or popup window). Can be leaving forward or leaving back. Not awaited. Takes cancellation token for time consuming processes.
    /// </summary>
    /// <param name="isForwardNavigation">True if we are navigating forward.</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>A Task containing the asynchronous operation.</returns>
    public override async Task HandleNavigatingFromAsync(bool isForwardNavigation, System.Threading.CancellationToken cancellationToken = default)
    {
        await base.HandleNavigatingFromAsync(isForwardNavigation, cancellationToken);

        Messenger.Unregister<BarcodeScannedMessage>(this);
    }

    private void HandleServerChangedMessage(ServerChangedMessage message)
    {
        // Retrieves test plans from server (xns). (Test plan list is already acquired at time of server change).
        TestPlans = server.TestPlans;

        // Select the first test plan in list
        SelectedTestPlan = TestPlans.FirstOrDefault();
    }

    private void HandleServerRefreshedMessage(ServerRefreshedMessage message)
    {
        TestPlanRecord previouslySelectedTestPlan = null;
        previouslySelectedTestPlan = SelectedTestPlan;

        // Retrieves test plans from server (xns). (Test plan list is already acquired at time of server change).
        TestPlans = server.TestPlans;

        // Find previously selected test plan if it still exists in the list.
        TestPlanRecord newSelectedTestPlan = null;
        if (previouslySelectedTestPlan is not null)
        {
            // Matches by UUID because the records are new instances after a refresh.
            newSelectedTestPlan = TestPlans.FirstOrDefault(testPlan => testPlan.UUID == previouslySelectedTestPlan.UUID);
        }

        // If the previously selected test plan cannot be found, select the first element.
        if (newSelectedTestPlan is null)
        {
            // Stays null when the list is empty, which disables selection.
            newSelectedTestPlan = TestPlans.FirstOrDefault();
        }


        SelectedTestPlan = newSelectedTestPlan;
    }

    /// <summary>
    /// Handles scanned barcodes
    /// </summary>
    private async void HandleBarcodeScannedMessage(BarcodeScannedMessage message)
    {
        // Scans arriving during a refresh are ignored, because TestPlans may be replaced under the
        // lookup.
        if (RefreshingTestPlans == false)
        {
            logger.LogInformation("Barcode scanned: {barcode}.", message.Barcode);
            loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Barcode scanned: {0}", message.Barcode));

            // Find test plan by UUID.
            TestPlanRecord testPlanRecord = TestPlans.FirstOrDefault(testPlan => testPlan.UUID.ToUpper() == message.Barcode.ToUpper());

            if (testPlanRecord is not null)
            {
                try
                {
                    // Unlike SelectTestPlanCommand, this path does not set RetrievingTestPlan, so
                    // refresh stays available during the fetch.
                    TestPlan testPlan = await server.GetTestPlanAsync(testPlanRecord);

                    if (test.ChangeTransactionInProgress)
                    {
                        test.SetTestPlanForChangeTransaction(testPlan);
                    }
                }
                catch (InvalidTestPlanException ex)
                {
                    await dialogService.ShowErrorAsync(ex.Message + Environment.NewLine + Environment.NewLine + "Please edit the test plan on XNS and select a polarity mapping.", "Invalid Test Plan");
                }
                catch (Exception ex)
                {
                    await dialogService.ShowErrorAsync(ex, "");
                }
            }
            else
            {
                // Log test plan not found with UUID
                logger.LogWarning("No test plan found with UUID {barcode}.", message.Barcode);
                loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("No test plan found with UUID {0}.", message.Barcode));
            }
        }      
        else
        {
            logger.LogWarning("Barcode scanned: {barcode}. Barcode scan suppressed while refreshing test plans.", message.Barcode);
            loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Barcode scanned: {0}", message.Barcode));
            loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("Barcode scan suppressed while refreshing test plans."));
        }

    }
    #endregion Handlers
}
