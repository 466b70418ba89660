/*
 * Shows live readings for a test block and the operator actions that the test currently allows.
 * ActivateAsync builds a grid of entries, one per wavelength and measurement type, and subscribes
 * to new real-time results. Each result is written into its matching entry until InactivateAsync
 * unsubscribes. The status handlers refresh the message, current fiber, failure flag, action list
 * and fiber choices from each status. PerformActionCommand sends the chosen action to the test,
 * blanks the readings and navigates back, and readings are also blanked whenever the view is
 * navigated to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Messages;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Testing;
using CableAssembly.Results;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Localization;
using Cybevel.Core.Navigation;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.ViewModels;

internal class RealTimeViewModel : RealTimeViewModelBase, IActivateableTestViewModel
{
    public RealTimeViewModel(ITest test, RealTimeBuilder realTimeBuilder, RealTimeFiberViewModelsFactory realTimeFiberViewModelsFactory, 
        TestBlockActionToStringConverter testBlockActionToStringConverter, ICatalogProvider catalogProvider, INavigationService navigationService) : base(test, realTimeFiberViewModelsFactory)
    {
        this.test = test;
        this.realTimeBuilder = realTimeBuilder;
        this.navigationService = navigationService;
        this.testBlockActionToStringConverter = testBlockActionToStringConverter;
        this.catalogProvider = catalogProvider;
    }

    public override string Name => "Real Time";

    public string Message
    {
        get => message;
        private set => SetProperty(ref message, value);
    }

    /// <summary>
    /// Set only in ActivateAsync, from a non-null test block. Assigning it replaces the whole grid;
    /// result messages and clearing change single readings inside it.
    /// </summary>
    public List<RealTimeWavelengthEntry> RealTimeData
    {
        get => realTimeData;
        private set => SetProperty(ref realTimeData, value);
    }

    public IReadOnlyList<TestBlockActionViewModel> Actions
    {
        get => actions;
        private set => SetProperty(ref actions, value);
    }

    public bool RealTimeEnabled
    {
        get => realTimeEnabled;
        private set => SetProperty(ref realTimeEnabled, value);
    }

    public bool PerformingAction
    {
        get => performingAction;
        private set
        {
            SetProperty(ref performingAction, value);
            // Re-evaluates the command's can-execute predicate, so the actions are disabled while
            // one runs and enabled again afterwards.
            PerformActionCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Created on first access and reused after that. The predicate refuses execution while
    /// PerformingAction is set, so only one action is in flight at a time.
    /// </summary>
    public AsyncRelayCommand<ETestBlockAction> PerformActionCommand => performActionCommand ??= new AsyncRelayCommand<ETestBlockAction>(async action =>
    {
        PerformingAction = true;
        try
        {
            test.PerformAction(new TestBlockAction(action));
            // Readings taken before the action are blanked before the view is left.
            ClearRealTimeData();
            await navigationService.GoBackAsync("realtime");
        }
        catch
        {
        }
        // Reached whether the steps above completed or threw, because the catch takes any
        // exception, so the command always becomes available again.
        PerformingAction = false;
    }, action => !PerformingAction);

    public Task ActivateAsync(TestBlock? testBlock)
    {
        // The static lambda gets the recipient as r, so the registration captures no instance
        // state. It stays in place until InactivateAsync removes it.
        Messenger.Register<RealTimeViewModel, NewRealTimeResultMessage>(this, static (r, m) => r.HandleNewRealTimeResultMessage(m));

        // With no test block, the grid already in place, if any, is kept.
        if (testBlock is not null)
        {
            RealTimeData = realTimeBuilder.BuildRealTimeEntries(testBlock);
        }

        return Task.CompletedTask;
    }

    public Task InactivateAsync()
    {
        Messenger.Unregister<NewRealTimeResultMessage>(this);
        return Task.CompletedTask;
    }

    public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
    {
        await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
        // Runs after the base handling, so every reading starts blank whenever the view is
        // entered, in either navigation direction.
        ClearRealTimeData();
    }

    private void ClearRealTimeData()
    {
        // Only the readings are cleared. The wavelength and measurement entries stay, so incoming
        // results still find their slots.
        foreach (RealTimeWavelengthEntry wavelengthEntry in RealTimeData)
        {
            foreach (RealTimeMeasurementEntry measurementEntry in wavelengthEntry.MeasurementEntries)
            {
                measurementEntry.ClearEntry();
            }
        }
    }

    private void HandleNewRealTimeResultMessage(NewRealTimeResultMessage message)
    {
        // Finds the entry whose wavelength matches the result, then its measurement of the same
        // type, and stores the reading there. Both lookups use First, which throws if the grid has
        // no such wavelength or measurement type.
        RealTimeData.First(realTimeWavelengthEntry => realTimeWavelengthEntry.Wavelength == message.Result.Wavelength).MeasurementEntries.First(measurementEntry =>
            measurementEntry.MeasurementType == message.Result.MeasurementType).SetReading(message.Result.Reading);
    }

    public void HandleWaitingForStartStatusMessage(WaitingForStartStatusMessage message)
    {
        // A waiting-for-start status carries no text, so any earlier message is blanked, and no
        // fiber is marked failed.
        Message = string.Empty;
        Fiber = message.Status.Fiber;
        FiberFailed = false;
        // Pause is never offered as an operator action in this view, whatever the status lists as
        // available; Change Fiber is offered through the fiber list, which names the fiber.
        Actions = message.Status.AvailableActions.Except(new List<ETestBlockAction>() { ETestBlockAction.Pause, ETestBlockAction.ChangeFiber }).Select(action => new TestBlockActionViewModel(action, testBlockActionToStringConverter)).ToList();
        RealTimeEnabled = message.Status.RealTimeEnabled;
        AvailableFibers = realTimeFiberViewModelsFactory.CreateRealTimeFiberViewModels(message.Status.AvailableFibers, message.Status.Fiber, new List<string>());
    }

    public void HandlePausedStatusMessage(PausedStatusMessage message)
    {
        Message = message.Status.Message;
        Fiber = message.Status.Fiber;
        FiberFailed = false;
        // Uses the same filtering as when waiting for start: Pause and Change Fiber never appear
        // as actions.
        Actions = message.Status.AvailableActions.Except(new List<ETestBlockAction>() { ETestBlockAction.Pause, ETestBlockAction.ChangeFiber }).Select(action => new TestBlockActionViewModel(action, testBlockActionToStringConverter)).ToList();
        RealTimeEnabled = message.Status.RealTimeEnabled;
        AvailableFibers = realTimeFiberViewModelsFactory.CreateRealTimeFiberViewModels(message.Status.AvailableFibers, message.Status.Fiber, new List<string>());
    }

    public void HandleDUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatusMessage message)
    {
        Message = message.Status.Message;
        Fiber = message.Status.Fiber;
        FiberFailed = false;
        // Shows the status text and applies the same action filtering. The current fiber is not
        // marked failed here.
        Actions = message.Status.AvailableActions.Except(new List<ETestBlockAction>() { ETestBlockAction.Pause, ETestBlockAction.ChangeFiber }).Select(action => new TestBlockActionViewModel(action, testBlockActionToStringConverter)).ToList();
        RealTimeEnabled = message.Status.RealTimeEnabled;
        AvailableFibers = realTimeFiberViewModelsFactory.CreateRealTimeFiberViewModels(message.Status.AvailableFibers, message.Status.Fiber, new List<string>());
    }

    public void HandleCableFailedStatusMessage(CableFailedStatusMessage message)
    {
        // With one failed fiber "3" this gives "Fiber: 3". With "3" and "5" it gives "Fibers: 3,
        // 5", which the next line embeds after "Cable {0} failed.". Each phrase is looked up in
        // the current catalog.
        string fibers = message.Status.FailedFibers.Count == 1 ? catalogProvider.CurrentCatalog.GetString("Fiber: {0}", message.Status.FailedFibers.First()) :
            catalogProvider.CurrentCatalog.GetString("Fibers: {0}", string.Join(", ", message.Status.FailedFibers));

        Message = catalogProvider.CurrentCatalog.GetString("Cable {0} failed. {1}", message.Status.Cable, fibers);
        Fiber = message.Status.Fiber;
        // True only when the fiber now under test is one of the failed ones.
        FiberFailed = message.Status.FailedFibers.Contains(Fiber);
        Actions = message.Status.AvailableActions.Except(new List<ETestBlockAction>() { ETestBlockAction.Pause, ETestBlockAction.ChangeFiber }).Select(action => new TestBlockActionViewModel(action, testBlockActionToStringConverter)).ToList();
        RealTimeEnabled = message.Status.RealTimeEnabled;
        // Unlike the other handlers, this passes the failed fibers to the factory instead of an
        // empty list.
        AvailableFibers = realTimeFiberViewModelsFactory.CreateRealTimeFiberViewModels(message.Status.AvailableFibers, message.Status.Fiber, message.Status.FailedFibers);
    }

    private readonly RealTimeBuilder realTimeBuilder;

    private List<RealTimeWavelengthEntry>? realTimeData;

    private string message;

    private IReadOnlyList<TestBlockActionViewModel> actions;

    private readonly TestBlockActionToStringConverter testBlockActionToStringConverter;

    private bool realTimeEnabled;

    private AsyncRelayCommand<ETestBlockAction>? performActionCommand;

    private bool performingAction;

    private readonly ICatalogProvider catalogProvider;

    private readonly INavigationService navigationService;
}
