/*
 * Drives the run-measurement screen of a cable assembly test. It tracks which display state the
 * screen is in (reference, measurement, summary or a label step), derives the measurement mode,
 * start-button text and field visibility from that state, and turns retry commands into actions on
 * the ITest. ActivateAsync registers for the test's status messages and InactivateAsync removes
 * them. Each handler first passes the message to a TestStateDelegate and then updates local state;
 * a finished status builds the cable and polarity summaries and enables the retry commands. Real
 * time is started only in the reference display before a run, and is ended with a wait before a
 * test starts, on inactivation and on navigating away.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Messages;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Testing;
using CableAssembly.Services;
using CableAssembly.ViewModels.Factories;
using CableAssembly.ViewModels.Test_State;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NGettext;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Serves as the screen's view model, as an observer of catalog changes that refreshes
    /// localized text, and as an observer of nullable flags published by its
    /// PolarityResultsViewModel.
    /// </summary>
    internal class RunMeasurementTestViewModel : ViewModelBase, IRunTestViewModel, IActivateableTestViewModel, ITestStateViewModelWithRealTime, Cybevel.Core.IObserver<ICatalog>, IPolaritySummariesViewModel, Cybevel.Core.IObserver<bool?>
    {
        #region Fields
        /// <summary>
        /// Supplies the plan, block and device that every computed visibility property reads, and
        /// receives every retry, end and real-time action.
        /// </summary>
        private readonly ITest test;
        private EMeasurementMode measurementMode;
        /// <summary>
        /// Assign through the TestDisplayState property, not this field, because the setter is what
        /// keeps measurementMode and its dependent text and fields in step.
        /// </summary>
        private ETestDisplayState testDisplayState;
        private bool showFields;
        private bool requiresUserInputLength;
        private bool showLabelsProcessing;

        private bool showRetryFailedOption;

        /// <summary>
        /// Mirrored into showLabelsProcessing by the TestIsFinishing setter.
        /// </summary>
        private bool testIsFinishing;

        private bool testIsActive;

        private bool testIsRunning;

        /// <summary>
        /// Set true by the real-time status handler; the stop helper waits for it to become false
        /// again.
        /// </summary>
        private bool realTimeIsActive;
        private bool testPassed;
        
        /// <summary>
        /// Kept without change notification; its setter only asks FullRetryCommand to re-evaluate
        /// CanExecute.
        /// </summary>
        private bool canRetryAll;
        private bool canRetryFailed;
        private string startText;
        private string fullRetryText;
        /// <summary>
        /// Rebuilt on each finished status and only ever assigned a List instance, which the cable
        /// retry command relies on when it casts to IList for IndexOf.
        /// </summary>
        private IReadOnlyList<CableResultViewModel> cableSummaries;
        private IReadOnlyList<PolarityCableResultViewModel> polarityCableSummaries;
        private bool showPolarityMapping;

        private readonly CableResultViewModelFactory cableResultViewModelFactory;

        /// <summary>
        /// Child view models shown on this screen: results and pre-test real time are activated for
        /// every block, while polarity results are activated only for combined polarity and IL/RL
        /// blocks.
        /// </summary>
        private readonly ResultsViewModel resultsViewModel;
        private readonly PreTestRealTimeViewModel preTestRealTimeViewModel;
        private readonly PolarityResultsViewModel polarityResultsViewModel;
        private readonly LabelsViewModel labelsViewModel;
        private readonly FiberMappingViewModel fiberMappingViewModel;
        /// <summary>
        /// Each command is created on the first read of its property and reused afterwards, so
        /// CanExecute notifications reach the same instance the view bound to.
        /// </summary>
        private AsyncRelayCommand retryAllCommand;
        private AsyncRelayCommand retryFailedCommand;
        private AsyncRelayCommand<PolarityCableResultViewModel> retryPolarityCommand;
        private AsyncRelayCommand<CableResultViewModel> retryCableCommand;
        private AsyncRelayCommand startRealTimeCommand;
        private AsyncRelayCommand stopRealTimeCommand;
        /// <summary>
        /// Receives every status message before this class adjusts its own display and retry state;
        /// it is constructed with this instance.
        /// </summary>
        private readonly TestStateDelegate testStateDelegate;
        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;
        private readonly IPromptingService promptingService;
        #endregion
        #region Constructor
        /// <summary>
        /// Subscribes weakly to catalog changes and to the polarity results' flag updates, and
        /// applies the current catalog at once so FullRetryText and StartText have values from the
        /// start.
        /// </summary>
        public RunMeasurementTestViewModel(ITest test,
            ResultsViewModel resultsViewModel,
            PolarityResultsViewModel polarityResultsViewModel,
            FiberMappingViewModel fiberMappingViewModel,
            PreTestRealTimeViewModel preTestRealTimeViewModel,
            LabelsViewModel labelsViewModel,
            CableResultViewModelFactory cableResultViewModelFactory,
            ICatalogProvider catalogProvider,
            IDialogService dialogService,
            IPromptingService promptingService)
        {
            this.test = test;
            this.resultsViewModel = resultsViewModel;
            this.polarityResultsViewModel = polarityResultsViewModel;
            this.preTestRealTimeViewModel = preTestRealTimeViewModel;
            this.labelsViewModel = labelsViewModel;
            this.fiberMappingViewModel = fiberMappingViewModel;
            this.cableResultViewModelFactory = cableResultViewModelFactory;
            this.testStateDelegate = new TestStateDelegate(this);
            this.catalogProvider = catalogProvider;
            ((Cybevel.Core.IObservable<ICatalog>)this.catalogProvider).WeakSubscribe((Cybevel.Core.IObserver<ICatalog>)this);
            // Runs the catalog observer callback once with the current catalog; UpdateStartText
            // inside it reads test and catalogProvider, so this call must stay below their
            // assignments.
            Update(this.catalogProvider.CurrentCatalog);
            this.dialogService = dialogService;
            this.promptingService = promptingService;
            // Registers for the bool? updates handled by Update(bool?), which hides the polarity
            // mapping when the value is true.
            PolarityResults.WeakSubscribe(this);
        }
        #endregion
        #region Overrides
        public override string Name => "Run Measurement View Model";
        #endregion
        #region Properties
        public string FullRetryText
        {
            get => fullRetryText;
            private set => SetProperty(ref fullRetryText, value);
        }
        public bool ShowFields
        {
            get => showFields;
            private set => SetProperty(ref showFields, value);
        }
        public bool RequiresUserInputLength
        {
            get => requiresUserInputLength;
            private set => SetProperty(ref requiresUserInputLength, value);
        }
        public bool ShowLabelsProcessing
        {
            get => showLabelsProcessing;
            private set => SetProperty(ref showLabelsProcessing, value);
        }

        /// <summary>
        /// Polarity is shown only for composite blocks whose assembly runs polarity either first or
        /// with the IL/RL.
        /// </summary>
        public bool ShowPolarity => ((test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL) ||
                                     (test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.WithILRL))
                                     && test.TestBlock is CompositeTestBlock;

        /// <summary>
        /// Retrying a single polarity cable is offered only when polarity runs before IL/RL, which
        /// is narrower than ShowPolarity because ShowPolarity also accepts WithILRL.
        /// </summary>
        public bool ShowRetryPolarityOption => (test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL)
                                                && test.TestBlock is CompositeTestBlock;

        /// <summary>
        /// The WithILRL counterpart of the retry option: for a composite block at most one of
        /// ShowRetryPolarityOption and ShowPolaritySummary is true, and neither is true for any
        /// other sequence.
        /// </summary>
        public bool ShowPolaritySummary => (test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.WithILRL)
                                            && test.TestBlock is CompositeTestBlock;

        /// <summary>
        /// Pre-test real time applies to DUT blocks, or to composite blocks that run polarity with
        /// IL/RL or use an IRDSP device, and never when the display mode is Disabled.
        /// </summary>
        public bool ShowPreTestRealTime => (test.TestBlock.Type == ETestBlockType.ILRL || 
                                          (test.TestBlock.Type == ETestBlockType.PolarityAndILRL &&
                                          (test.TestBlock.TestPlanPolarityWithILRL || test.Device is IRDSP))) &&
                                          test.TestBlock.RealTimeDisplayMode != ERealTimeDisplayMode.Disabled;

        public bool ShowRetryFailedOption
        {
            get => showRetryFailedOption;
            private set => SetProperty(ref showRetryFailedOption, value);
        }

        /// <summary>
        /// Also drives ShowLabelsProcessing; while true, it stops UpdateTestDisplayState from
        /// pulling the screen out of the summary or label displays.
        /// </summary>
        public bool TestIsFinishing
        {
            get => testIsFinishing;
            set
            {
                SetProperty(ref testIsFinishing, value);
                ShowLabelsProcessing = TestIsFinishing;
            }
        }

        public bool TestIsActive
        {
            get => testIsActive;
            set => SetProperty(ref testIsActive, value);
        }

        /// <summary>
        /// Only a real change triggers the real-time check. For example, going from true to false
        /// lets real time restart in the reference display, while reassigning the same value does
        /// nothing.
        /// </summary>
        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                if (TestIsRunning != value)
                {
                    SetProperty(ref testIsRunning, value);
                    CheckAndStartRealTime();
                }
            }
        }

        public bool TestPassed
        {
            get => testPassed;
            private set => SetProperty(ref testPassed, value);
        }

        public bool RealTimeIsActive
        {
            get => realTimeIsActive;
            set => SetProperty(ref realTimeIsActive, value);
        }
        public string StartText
        {
            get => startText;
            private set => SetProperty(ref startText, value);
        }
        /// <summary>
        /// Every assignment, even of the same value, recomputes MeasurementMode, and through it the
        /// start text, the length field and a MeasurementModeChangedMessage.
        /// </summary>
        public ETestDisplayState TestDisplayState
        {
            get => testDisplayState;
            set
            {
                SetProperty(ref testDisplayState, value);
                UpdateMeasurementMode();
            }
        }

        /// <summary>
        /// Sends MeasurementModeChangedMessage on each assignment, changed or not. This happens
        /// after ShowFields, StartText and RequiresUserInputLength are refreshed, since all three
        /// read the new mode.
        /// </summary>
        public EMeasurementMode MeasurementMode
        {
            get => measurementMode;
            set
            {
                SetProperty(ref measurementMode, value);
                ShowFields = MeasurementMode == EMeasurementMode.Measurement;
                UpdateStartText();
                UpdateRequiresUserInputLengthField();
                Messenger.Send(new MeasurementModeChangedMessage(MeasurementMode));
            }
        }

        public IReadOnlyList<CableResultViewModel> CableSummaries
        {
            get => cableSummaries;
            private set => SetProperty(ref cableSummaries, value);
        }

        public IReadOnlyList<PolarityCableResultViewModel> PolarityCableSummaries
        {
            get => polarityCableSummaries;
            set => SetProperty(ref polarityCableSummaries, value);
        }
        public IResultsViewModel Results => resultsViewModel;
        public PreTestRealTimeViewModel PreTestRealTime => preTestRealTimeViewModel;
        public PolarityResultsViewModel PolarityResults => polarityResultsViewModel;
        public bool ShowPolarityMapping
        {
            get => showPolarityMapping;
            set => SetProperty(ref showPolarityMapping, value);
        }

        public LabelsViewModel Labels => labelsViewModel;
        public FiberMappingViewModel FiberMapping => fiberMappingViewModel;
        /// <summary>
        /// Raising CanExecuteChanged here lets bound retry-failed controls enable or disable as
        /// soon as a finished status arrives.
        /// </summary>
        public bool CanRetryFailed
        {
            get => canRetryFailed;
            private set
            {
                SetProperty(ref canRetryFailed, value);
                RetryFailedCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Private and without property-change notification; only FullRetryCommand's CanExecute
        /// reads it.
        /// </summary>
        private bool CanRetryAll
        {
            get => canRetryAll;
            set
            {
                canRetryAll = value;
                FullRetryCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Asks for confirmation before re-running the whole block, with a stronger warning when
        /// everything already passed. On confirmation it shows the polarity mapping, switches to
        /// the measurement display and sends RetryAll.
        /// </summary>
        public AsyncRelayCommand FullRetryCommand =>
            retryAllCommand ?? (retryAllCommand = new AsyncRelayCommand(async () =>
            {
                // Runs before the dialog, so a cancelled dialog leaves the screen on Summary
                // rather than on a label step.
                AvoidLabelTestDisplayStates();

                string messageAllMeasurementsPassed;
                string confirmFullRetryMessage;
                bool allResultsPassed;
                if (test.TestBlock.Type == ETestBlockType.ILRL)
                {
                    messageAllMeasurementsPassed = catalogProvider.CurrentCatalog.GetString("All measurement results for the current test block already passed. Are you sure you want to run the full test again?");
                    confirmFullRetryMessage = catalogProvider.CurrentCatalog.GetString("Are you sure you want to run the full test again?");
                    allResultsPassed = resultsViewModel.OverallPassed;
                }
                else
                {
                    messageAllMeasurementsPassed = catalogProvider.CurrentCatalog.GetString("Polarity and all measurement results for the current test block already passed. Are you sure you want to run the full test again?");
                    confirmFullRetryMessage = catalogProvider.CurrentCatalog.GetString("Are you sure you want to run the full test again?");
                    // For polarity blocks a missing polarity verdict counts as not passed. For
                    // example, an OverallPassed of null gives false here even when all IL/RL
                    // results passed, so the plain confirmation is shown.
                    allResultsPassed = polarityResultsViewModel.OverallPassed.HasValue && resultsViewModel.OverallPassed && polarityResultsViewModel.OverallPassed.Value;
                }
                if (allResultsPassed)
                {
                    var retryAllResult = await dialogService.ShowMessageAsync(
                        messageAllMeasurementsPassed,
                        new List<string>
                        {
                                StartText,
                                catalogProvider.CurrentCatalog.GetString("Cancel")
                        });
                    // The actions are StartText then Cancel, so result 1 is the Cancel position
                    // and ends the command without sending any action.
                    if (retryAllResult == 1) return;
                }
                else
                {
                    var fullRetryResult = await dialogService.ShowMessageAsync(
                        confirmFullRetryMessage,
                        new List<string>
                        {
                                StartText,
                                catalogProvider.CurrentCatalog.GetString("Cancel")
                        });
                    if (fullRetryResult == 1) return;
                }
                // The display state is set before the action, so the screen is already in
                // measurement mode, with its start text and fields, when RetryAll is sent.
                ShowPolarityMapping = true;
                TestDisplayState = ETestDisplayState.Measurement;
                test.PerformAction(new TestBlockAction(ETestBlockAction.RetryAll));
            },
            () => CanRetryAll));

        public AsyncRelayCommand RetryFailedCommand =>
            retryFailedCommand ?? (retryFailedCommand = new AsyncRelayCommand(async () =>
                {
                    AvoidLabelTestDisplayStates();

                    string confirmationMessage;
                    string startMeasurementText;
                    if (test.TestBlock.Type == ETestBlockType.ILRL)
                    {
                        confirmationMessage = catalogProvider.CurrentCatalog.GetString("Are you sure you want to run all failed fibers again?");
                        startMeasurementText = catalogProvider.CurrentCatalog.GetString("Start IL/RL");
                    }
                    else
                    {
                        confirmationMessage = catalogProvider.CurrentCatalog.GetString("Are you sure you want to run any failed fibers and/or failed polarity again?");
                        // Picks the button label. When polarity is measured together with IL/RL,
                        // the generic Start is used. Otherwise the label is IL/RL when polarity
                        // passed, and Polarity when it failed or has no verdict.
                        if (test.TestBlock.Type == ETestBlockType.PolarityAndILRL && test.TestBlock.TestPlanPolarityWithILRL)
                        {
                            startMeasurementText = catalogProvider.CurrentCatalog.GetString("Start");
                        }
                        else if (polarityResultsViewModel.OverallPassed.HasValue)
                        {
                            startMeasurementText = polarityResultsViewModel.OverallPassed.Value
                                ? catalogProvider.CurrentCatalog.GetString("Start IL/RL")
                                : catalogProvider.CurrentCatalog.GetString("Start Polarity");
                        }
                        else
                        {
                            startMeasurementText = catalogProvider.CurrentCatalog.GetString("Start Polarity");
                        }
                    }

                    var retryFailedResult = await dialogService.ShowMessageAsync(
                        confirmationMessage,
                        new List<string>
                        {
                            startMeasurementText,
                            catalogProvider.CurrentCatalog.GetString("Cancel")
                        });
                    // Cancel sits at index 1 here as well; any other result moves to the
                    // measurement display and sends a RetryFailed action.
                    if (retryFailedResult == 1) return;
                    ShowPolarityMapping = true;
                    TestDisplayState = ETestDisplayState.Measurement;
                    test.PerformAction(new TestBlockAction(ETestBlockAction.RetryFailed));
                },
                () => CanRetryFailed));

        /// <summary>
        /// Retries one polarity cable after the prompting service asks about that cable, using
        /// StartText as the confirm label; a false answer ends the command. CanExecute needs a
        /// non-null item whose CanRetry is true.
        /// </summary>
        public AsyncRelayCommand<PolarityCableResultViewModel> RetryPolarityCommand =>
            retryPolarityCommand ?? (retryPolarityCommand = new AsyncRelayCommand<PolarityCableResultViewModel>(async (polarityCableResult) =>
            {
                AvoidLabelTestDisplayStates();

                if (!await promptingService.DisplayRetryPolarityCablePromptAndGetResponseAsync(polarityCableResult, StartText))
                {
                    return;
                }
                TestDisplayState = ETestDisplayState.Measurement;
                ShowPolarityMapping = true;
                // The action receives Index minus one, so a cable shown with Index 3 is sent as 2.
                test.PerformAction(new RetryPolarityAction(polarityCableResult.Index - 1));
            },
            (polarityCableResult) => polarityCableResult != null && polarityCableResult.CanRetry));

        /// <summary>
        /// Retries a single IL/RL cable after a confirmation whose wording depends on whether the
        /// cable already passed both its main and advanced specifications.
        /// </summary>
        public AsyncRelayCommand<CableResultViewModel> RetryCableCommand =>
            retryCableCommand ?? (retryCableCommand = new AsyncRelayCommand<CableResultViewModel>(async (cableResult) =>
                {
                    AvoidLabelTestDisplayStates();

                    // The "already passed" wording needs both checks to hold; a cable that passed
                    // but failed its advanced specifications gets the plain question.
                    if (cableResult.Passed && cableResult.AdvancedSpecificationsPassed)
                    {
                        var retryCableResult = await dialogService.ShowMessageAsync(
                            message: catalogProvider.CurrentCatalog.GetString(
                                "All measurement results for cable {0} already passed. Are you sure you want to test the cable again?", 
                                cableResult.CableName),
                            actions: new List<string>
                            {
                                catalogProvider.CurrentCatalog.GetString("Start IL/RL"),
                                catalogProvider.CurrentCatalog.GetString("Cancel")
                            });
                        if (retryCableResult == 1) return;
                    }
                    else
                    {
                        var retryCableResult = await dialogService.ShowMessageAsync(
                            message: catalogProvider.CurrentCatalog.GetString(
                                "Are you sure you want to test the cable {0} again?",
                                cableResult.CableName),
                            actions: new List<string>
                            {
                                catalogProvider.CurrentCatalog.GetString("Start IL/RL"),
                                catalogProvider.CurrentCatalog.GetString("Cancel")
                            });
                        if (retryCableResult == 1) return;
                    }
                    
                    TestDisplayState = ETestDisplayState.Measurement;
                    // The cable is identified by its position in CableSummaries, so it must be an
                    // item of the current list; the cast holds because CableSummaries is only ever
                    // assigned List instances.
                    test.PerformAction(new RetryCableAction(((IList<CableResultViewModel>)CableSummaries).IndexOf(cableResult)));
                },
                (cableResult) => cableResult != null && cableResult.CanRetry));

        /// <summary>
        /// Waits 10 ms on the captured context, then starts real time only if every condition in
        /// CheckAndStartRealTime holds; CanExecute returns true.
        /// </summary>
        public AsyncRelayCommand StartRealTimeCommand =>
            startRealTimeCommand ?? (startRealTimeCommand = new AsyncRelayCommand(async () =>
            {
                await Task.Delay(10).ConfigureAwait(true);
                CheckAndStartRealTime();
            },
            () => true));

        /// <summary>
        /// Ends real time and waits until it has stopped; does nothing when real time is not
        /// active.
        /// </summary>
        public AsyncRelayCommand StopRealTimeCommand =>
            stopRealTimeCommand ?? (stopRealTimeCommand = new AsyncRelayCommand(async () =>
            {
                await CheckAndStopRealTimeAsync();
            },
            () => true));
        #endregion
        #region Public Methods
        /// <summary>
        /// Prepares the screen for a test block and must be balanced by InactivateAsync.
        /// CommunityToolkit's messenger rejects a duplicate registration, so calling ActivateAsync
        /// twice without InactivateAsync in between would fail at the Register calls.
        /// </summary>
        public async Task ActivateAsync(TestBlock testBlock)
        {
            // Every activation starts in the reference display, which also sets reference mode,
            // refreshes the start text and applies the reference rule for the length field.
            TestDisplayState = ETestDisplayState.Reference;
            await Results.ActivateAsync(testBlock);
            await PreTestRealTime.ActivateAsync(testBlock);
            // Polarity results are activated only for combined polarity and IL/RL blocks, while
            // InactivateAsync inactivates them for every block.
            if (testBlock.Type == ETestBlockType.PolarityAndILRL)
            {
                await PolarityResults.ActivateAsync(testBlock);
            }
            UpdateStartText();
            UpdateRequiresUserInputLengthField();

            // Each handler receives the recipient as r and casts it back, so the lambdas do not
            // capture this; the messenger passes this instance as r.
            Messenger.Register<TestPlanChangedMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleTestPlanChangedMessage(m));
            Messenger.Register<NoTestStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleNoTestStatusMessage(m));
            Messenger.Register<TestAbortedStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleTestAbortedStatusMessage(m));
            Messenger.Register<FinishedStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleFinishedStatusMessage(m));
            Messenger.Register<RealTimeStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleRealTimeStatusMessage(m));
            Messenger.Register<TestStartedMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleTestStartedMessage(m));
            Messenger.Register<CableFailedStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleCableFailedStatusMessage(m));
            Messenger.Register<PolarityFailedStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandlePolarityFailedStatusMessage(m));
            Messenger.Register<PausedStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandlePausedStatusMessage(m));
            Messenger.Register<DUTResultsAlreadyExistStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleDUTResultsAlreadyExistStatusMessage(m));
            Messenger.Register<RunningStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleRunningStatusMessage(m));
            Messenger.Register<WaitingForStartStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleWaitingForStartStatusMessage(m));
            Messenger.Register<ErrorStatusMessage>(this, (r, m) => ((RunMeasurementTestViewModel)r).HandleErrorStatusMessage(m));

            ShowPolarityMapping = true;

            // Only the first procedure's flag is read, so the specification needs at least one
            // procedure; indexing an empty collection throws here.
            ShowRetryFailedOption = testBlock.Specification.Procedures[0].RetryFailedChannels;

            // These four properties are computed from test rather than stored, so bindings are
            // told explicitly to re-read them for the new block.
            OnPropertyChanged(nameof(ShowPolarity));
            OnPropertyChanged(nameof(ShowRetryPolarityOption));
            OnPropertyChanged(nameof(ShowPolaritySummary));
            OnPropertyChanged(nameof(ShowPreTestRealTime));
        }
        /// <summary>
        /// Inactivates all three child view models and ends real time, waiting for it to stop,
        /// before the message registrations are removed.
        /// </summary>
        public async Task InactivateAsync()
        {
            await Results.InactivateAsync();
            await PreTestRealTime.InactivateAsync();
            await PolarityResults.InactivateAsync();
            await CheckAndStopRealTimeAsync();
            Messenger.Unregister<TestPlanChangedMessage>(this);
            Messenger.Unregister<NoTestStatusMessage>(this);
            Messenger.Unregister<TestAbortedStatusMessage>(this);
            Messenger.Unregister<FinishedStatusMessage>(this);
            Messenger.Unregister<RealTimeStatusMessage>(this);
            Messenger.Unregister<TestStartedMessage>(this);
            Messenger.Unregister<NewPolarityResultMessage>(this);
            Messenger.Unregister<CableFailedStatusMessage>(this);
            Messenger.Unregister<PolarityFailedStatusMessage>(this);
            Messenger.Unregister<PausedStatusMessage>(this);
            Messenger.Unregister<DUTResultsAlreadyExistStatusMessage>(this);
            Messenger.Unregister<RunningStatusMessage>(this);
            Messenger.Unregister<WaitingForStartStatusMessage>(this);
            Messenger.Unregister<ErrorStatusMessage>(this);
        }
        /// <summary>
        /// Leaving the screen in either direction ends any real-time session after the base
        /// handling.
        /// </summary>
        public override async Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingFromAsync(isForwardNavigation,  cancellationToken);
            await CheckAndStopRealTimeAsync();
        }
        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
        }
        /// <summary>
        /// Clears only the reference results; measurement and polarity results stay.
        /// </summary>
        public void ClearReferenceResults()
        {
            resultsViewModel.ClearReferenceResults();
        }
        /// <summary>
        /// Clears measurement and polarity results and shows the polarity mapping again, which a
        /// true flag from the polarity results may have hidden.
        /// </summary>
        public void ClearResults()
        {
            resultsViewModel.ClearResults();
            PolarityResults.ClearResults();
            ShowPolarityMapping = true;
        }
        /// <summary>
        /// Ends real time and waits for it to stop, so no real-time session is still active when
        /// the test starts.
        /// </summary>
        public async Task PrepareTestStartAsync()
        {
            await CheckAndStopRealTimeAsync();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sends End only when real time is active, then polls every 25 ms until RealTimeIsActive
        /// is false. This class only ever sets the flag true, so the wait ends when it is cleared
        /// through the public setter; there is no timeout.
        /// </summary>
        private async Task CheckAndStopRealTimeAsync()
        {
            if (RealTimeIsActive)
            {
                test.PerformAction(new TestBlockAction(ETestBlockAction.End));
                while (RealTimeIsActive)
                {
                    await Task.Delay(25);
                }
            }
        }
        /// <summary>
        /// Starts real time only when the device supports it, none is active, no test is running,
        /// the screen is in the reference display and the block shows pre-test real time. For
        /// example, nothing starts while in the measurement display.
        /// </summary>
        private void CheckAndStartRealTime()
        {
            if (test.DeviceSupportsRealTime &&
                !RealTimeIsActive &&
                !TestIsRunning &&
                TestDisplayState == ETestDisplayState.Reference &&
               ShowPreTestRealTime)
            {
                test.StartRealTime();
            }
        }
        /// <summary>
        /// Reference gives reference mode and every other listed state gives measurement mode; a
        /// value outside these cases leaves the mode unchanged.
        /// </summary>
        private void UpdateMeasurementMode()
        {
            switch (TestDisplayState)
            {
                case ETestDisplayState.Measurement:
                    MeasurementMode = EMeasurementMode.Measurement;
                    break;
                case ETestDisplayState.Reference:
                    MeasurementMode = EMeasurementMode.Reference;
                    break;
                // Summary and the label steps keep measurement mode, so fields and start text stay
                // as they are for measurement.
                case ETestDisplayState.Summary:
                case ETestDisplayState.PrintLabel:
                case ETestDisplayState.ExportLabel:
                case ETestDisplayState.SecondExportLabel:
                    MeasurementMode = EMeasurementMode.Measurement;
                    break;
            }
        }
        /// <summary>
        /// Called after no-test and aborted statuses. Unless the test is finishing, it moves
        /// summary and label displays to the measurement display and leaves reference and
        /// measurement as they are.
        /// </summary>
        private void UpdateTestDisplayState()
        {
            if (!TestIsFinishing)
            {
                if (TestDisplayState is ETestDisplayState.Summary or ETestDisplayState.PrintLabel
                                        or ETestDisplayState.ExportLabel or ETestDisplayState.SecondExportLabel)
                {
                    TestDisplayState = ETestDisplayState.Measurement;
                }
            }
        }
        /// <summary>
        /// Moves any label step back to Summary and leaves other states untouched, so the retry
        /// commands never start from a label display.
        /// </summary>
        private void AvoidLabelTestDisplayStates()
        {
            if (TestDisplayState is ETestDisplayState.PrintLabel
                or ETestDisplayState.ExportLabel
                or ETestDisplayState.SecondExportLabel)
            {
                TestDisplayState = ETestDisplayState.Summary;
            }
        }
        /// <summary>
        /// The checks run in order, so a polarity-first combined block in measurement mode gets
        /// "Start Polarity" before the IL/RL rule is tried. A PolarityAndILRL block with polarity
        /// WithILRL in measurement mode falls through to plain "Start".
        /// </summary>
        private void UpdateStartText()
        {
            // Without a plan or block, only the generic text can be chosen, since the later checks
            // read both.
            if (test.TestPlan == null || test.TestBlock == null)
            {
                StartText = catalogProvider.CurrentCatalog.GetString("Start");
                return;
            }
            if (test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL &&
                test.TestBlock.Type == ETestBlockType.PolarityAndILRL &&
                MeasurementMode == EMeasurementMode.Measurement)
            {
                StartText = catalogProvider.CurrentCatalog.GetString("Start Polarity");
            }
            else if (MeasurementMode == EMeasurementMode.Reference)
            {
                // Any block in reference mode gets the reference text, because the first branch
                // matches only in measurement mode.
                StartText = catalogProvider.CurrentCatalog.GetString("Start Reference");
            }
            else if (test.TestBlock.Type == ETestBlockType.ILRL &&
                     MeasurementMode == EMeasurementMode.Measurement)
            {
                StartText = catalogProvider.CurrentCatalog.GetString("Start IL/RL");
            }
            else
            {
                StartText = catalogProvider.CurrentCatalog.GetString("Start");
            }
        }
        /// <summary>
        /// In measurement mode the field follows the IL compensation setting, defaulting to false
        /// when that settings object is null; in reference mode it follows whether MTJ1Mode is
        /// UserInput.
        /// </summary>
        private void UpdateRequiresUserInputLengthField()
        {
            if (MeasurementMode == EMeasurementMode.Measurement)
            {
                RequiresUserInputLength = test.TestPlan.WizardData.ILCompensationSettings?.UseUserInputLength ?? false;
            }
            else
            {
                RequiresUserInputLength = test.TestPlan.WizardData.Equipment.MTJ1Mode == EMTJMode.UserInput;
            }
        }

        #endregion
        #region Message Handlers
        /// <summary>
        /// A changed test plan sends the screen back to reference, which also recomputes the
        /// mode-dependent text and fields.
        /// </summary>
        private void HandleTestPlanChangedMessage(TestPlanChangedMessage message)
        {
            TestDisplayState = ETestDisplayState.Reference;
        }
        /// <summary>
        /// The delegate sees the status first. Then the pass flag and both retry flags are taken
        /// from the status and its available actions, the summaries are rebuilt and the display
        /// switches to Summary.
        /// </summary>
        private void HandleFinishedStatusMessage(FinishedStatusMessage message)
        {
            var status = message.Status;
            testStateDelegate.HandleFinishedStatusMessage(message);
            TestPassed = message.Status.Passed;
            CanRetryAll = message.Status.AvailableActions.Contains(ETestBlockAction.RetryAll);
            CanRetryFailed = message.Status.AvailableActions.Contains(ETestBlockAction.RetryFailed);
            // Cable summaries need a status carrying cable results, plus either more than one
            // cable or a polarity-first combined block; && binds tighter than ||. A single-cable
            // IL/RL block gets an empty list, while a single-cable polarity-first block gets its
            // one entry.
            if (status is IFinishedStatusWithCableResults finishedStatusWithCableResults &&
                (finishedStatusWithCableResults.CableResults.Count > 1 ||
                 test.TestPlan.WizardData.Assembly.PolaritySequence == EPolaritySequence.BeforeILRL &&
                 test.TestBlock.Type == ETestBlockType.PolarityAndILRL))
            {
                CableSummaries = finishedStatusWithCableResults.CableResults.Select(cableResult =>
                    cableResultViewModelFactory.CreateCableResultViewModel(cableResult)).ToList();
            }
            else
            {
                CableSummaries = new List<CableResultViewModel>();
            }
            if (status is IFinishedStatusWithPolarityResults finishedStatusWithPolarityResults)
            {
                PolarityCableSummaries = finishedStatusWithPolarityResults.PolarityResults.Select(
                    polarityCableResult =>
                        cableResultViewModelFactory.CreatePolarityCableResultViewModel(polarityCableResult)).ToList();
            }
            else
            {
                PolarityCableSummaries = new List<PolarityCableResultViewModel>();
            }
            // Set last, so the summary appears with the new lists and retry flags already in
            // place; this also sets measurement mode.
            TestDisplayState = ETestDisplayState.Summary;
        }

        /// <summary>
        /// Runs as async void from the messenger, so the sender does not wait for the dialog. When
        /// a reference finishes, the screen shows a confirmation and moves to the measurement
        /// display once it closes.
        /// </summary>
        private async void HandleNoTestStatusMessage(NoTestStatusMessage message)
        {
            testStateDelegate.HandleNoTestStatusMessage(message);
            UpdateTestDisplayState();
            if (message.MeasurementMode == EMeasurementMode.Reference)
            {
                await dialogService.ShowMessageAsync(
                    catalogProvider.CurrentCatalog.GetString("Reference completed!"),
                    new List<string> { catalogProvider.CurrentCatalog.GetString("OK") });

                TestDisplayState = ETestDisplayState.Measurement;
            }
        }

        private void HandleTestAbortedStatusMessage(TestAbortedStatusMessage message)
        {
            testStateDelegate.HandleTestAbortedStatusMessage(message);
            UpdateTestDisplayState();
        }

        /// <summary>
        /// The only place RealTimeIsActive becomes true. That value blocks a second start and makes
        /// the stop helper send End.
        /// </summary>
        private void HandleRealTimeStatusMessage(RealTimeStatusMessage message)
        {
            testStateDelegate.HandleRealTimeStatusMessage(message);
            RealTimeIsActive = true;
        }

        /// <summary>
        /// A new run shows the polarity mapping again.
        /// </summary>
        private void HandleTestStartedMessage(TestStartedMessage message)
        {
            testStateDelegate.HandleTestStartedMessage(message);
            ShowPolarityMapping = true;
        }

        /// <summary>
        /// Only forwards to the TestStateDelegate, as do the polarity-failed, paused,
        /// duplicate-results, running, waiting and error handlers below.
        /// </summary>
        private void HandleCableFailedStatusMessage(CableFailedStatusMessage message)
        {
            testStateDelegate.HandleCableFailedStatusMessage(message);
        }

        private void HandlePolarityFailedStatusMessage(PolarityFailedStatusMessage message)
        {
            testStateDelegate.HandlePolarityFailedStatusMessage(message);
        }

        private void HandlePausedStatusMessage(PausedStatusMessage message)
        {
            testStateDelegate.HandlePausedStatusMessage(message);
        }

        private void HandleDUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatusMessage message)
        {
            testStateDelegate.HandleDUTResultsAlreadyExistStatusMessage(message);
        }

        private void HandleRunningStatusMessage(RunningStatusMessage message)
        {
            testStateDelegate.HandleRunningStatusMessage(message);
        }

        private void HandleWaitingForStartStatusMessage(WaitingForStartStatusMessage message)
        {
            testStateDelegate.HandleWaitingForStartStatusMessage(message);
        }

        private void HandleErrorStatusMessage(ErrorStatusMessage message)
        {
            testStateDelegate.HandleErrorStatusMessage(message);
        }

        #endregion

        #region Observers

        /// <summary>
        /// Ignores the passed catalog and reads catalogProvider.CurrentCatalog instead, then
        /// re-translates the retry and start texts.
        /// </summary>
        public void Update(ICatalog value)
        {
            FullRetryText = catalogProvider.CurrentCatalog.GetString("Retry All");
            UpdateStartText();
        }

        /// <summary>
        /// Only true hides the polarity mapping; false and null leave it as it is. Activation, test
        /// start, ClearResults and the full, failed and polarity retries show it again.
        /// </summary>
        public void Update(bool? value)
        {
            if (value == true)
            {
                ShowPolarityMapping = false;
            }
        }

        #endregion
    }
}
