/*
 * Drives the polarity run and results views by turning test status messages into bindable state
 * and user commands into test block actions. ActivateAsync activates the results view model,
 * announces the measurement mode and registers for twelve status message types. Eleven of them are
 * forwarded unchanged to a TestStateDelegate. Finished messages are also used here to set
 * TestPassed and build the per-cable summaries. The retry commands first ask for confirmation
 * through the dialog or prompting service and only then send an action to the test.
 * InactivateAsync removes the same registrations, and a catalog subscription keeps the button
 * captions localized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Provides the viewmodel for the polarity run test and results views.
    /// </summary>
    internal class RunPolarityTestViewModel : ViewModelBase, IRunTestViewModel, IActivateableTestViewModel, ITestStateViewModel, Cybevel.Core.IObserver<ICatalog>, IPolaritySummariesViewModel
    {
        /// <summary>
        /// Handles the delegate methods for common test status messages.
        /// </summary>
        private readonly TestStateDelegate testStateDelegate;

        /// <summary>
        /// Whether a test is finishing.
        /// </summary>
        private bool testIsFinishing;

        /// <summary>
        /// Whether a test is active.
        /// </summary>
        private bool testIsActive;

        /// <summary>
        /// Whether a test is running.
        /// </summary>
        private bool testIsRunning;

        /// <summary>
        /// Whether a test has passed.
        /// </summary>
        private bool testPassed;

        /// <summary>
        /// Indicates whether the retry failed should be visible or not
        /// </summary>
        private bool showRetryFailedOption;

        /// <summary>
        /// The localized text of the full retry button.
        /// </summary>
        private string fullRetryText;

        /// <summary>
        /// The localized text of the start button.
        /// </summary>
        private string startText;

        /// <summary>
        /// Constructs the Run Polarity Test View Model.
        /// </summary>
        /// <param name="test">Testing context</param>
        /// <param name="polarityResultsViewModel">The results viewmodel</param>
        /// <param name="cableResultViewModelFactory">Creates the polarity cable result viewmodels</param>
        /// <param name="catalogProvider">Query the current the localization catalog</param>
        /// <param name="dialogService">Shows confirmation dialogs</param>
        /// <param name="promptingService">Shows the retry polarity cable prompt</param>
        public RunPolarityTestViewModel(
            ITest test,
            PolarityResultsViewModel polarityResultsViewModel,
            CableResultViewModelFactory cableResultViewModelFactory,
            ICatalogProvider catalogProvider, 
            IDialogService dialogService,
            IPromptingService promptingService)
            : base()
        {
            this.test = test;
            // The delegate is given this instance, so it exists before any message handler
            // registered in ActivateAsync can forward to it.
            testStateDelegate = new TestStateDelegate(this);
            this.polarityResultsViewModel = polarityResultsViewModel;
            this.cableResultViewModelFactory = cableResultViewModelFactory;
            this.catalogProvider = catalogProvider;
            ((Cybevel.Core.IObservable<ICatalog>)catalogProvider).WeakSubscribe((Cybevel.Core.IObserver<ICatalog>)this);
            // Update ignores its argument and reads catalogProvider.CurrentCatalog, so
            // catalogProvider must already be assigned here; calling it once now fills
            // FullRetryText and StartText before any catalog change is published.
            Update(catalogProvider.CurrentCatalog);
            this.dialogService = dialogService;
            this.promptingService = promptingService;
        }

        public override string Name => "Run Polarity View Model";

        #region RunTestView and ResultsView Properties
        public string FullRetryText
        {
            get => fullRetryText;
            private set => SetProperty(ref fullRetryText, value);
        }

        public string StartText
        {
            get => startText;
            private set => SetProperty(ref startText, value);
        }

        /// <summary>
        /// These flags are fixed for the polarity test: fields are shown, no user-entered length is
        /// needed and no label processing is shown.
        /// </summary>
        public bool ShowFields => true;
        public bool RequiresUserInputLength => false;
        public bool ShowLabelsProcessing => false;

        /// <summary>
        /// Constant true, so RetryFailedCommand can always execute; whether its button is offered
        /// is controlled separately by ShowRetryFailedOption.
        /// </summary>
        public bool CanRetryFailed => true;

        /// <summary>
        /// Set on each activation from the first procedure of the active test block's
        /// specification.
        /// </summary>
        public bool ShowRetryFailedOption
        {
            get => showRetryFailedOption;
            private set => SetProperty(ref showRetryFailedOption, value);
        }
        
        public EMeasurementMode MeasurementMode => EMeasurementMode.Measurement;

        /// <summary>
        /// Unlike TestPassed, these three state flags have public setters, so code outside this
        /// class can change them.
        /// </summary>
        public bool TestIsFinishing
        {
            get => testIsFinishing;
            set => SetProperty(ref testIsFinishing, value);
        }

        public bool TestIsActive
        {
            get => testIsActive;
            set => SetProperty(ref testIsActive, value);
        }

        public bool TestIsRunning
        {
            get => testIsRunning;
            set => SetProperty(ref testIsRunning, value);
        }

        /// <summary>
        /// Only HandleFinishedStatusMessage assigns this, from the finished status it receives.
        /// </summary>
        public bool TestPassed
        {
            get => testPassed;
            private set => SetProperty(ref testPassed, value);
        }

        private readonly ITest test;
        private readonly PolarityResultsViewModel polarityResultsViewModel;
        private readonly CableResultViewModelFactory cableResultViewModelFactory;
        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;
        private readonly IPromptingService promptingService;
        /// <summary>
        /// Stays null until the first finished message arrives; after that it is always a list,
        /// possibly empty.
        /// </summary>
        private IReadOnlyList<PolarityCableResultViewModel> polarityCableSummaries;

        public IReadOnlyList<PolarityCableResultViewModel> PolarityCableSummaries
        {
            get => polarityCableSummaries;
            set => SetProperty(ref polarityCableSummaries, value);
        }

        /// <summary>
        /// Exposes the same instance held in polarityResultsViewModel; activation and inactivation
        /// reach it through this property.
        /// </summary>
        public IResultsViewModel Results => polarityResultsViewModel;

        private AsyncRelayCommand retryAllCommand = null;
        public AsyncRelayCommand FullRetryCommand
        {
            // The ??= creates the command on first access and returns that same instance
            // afterwards; it can execute only while no test is active.
            get => retryAllCommand ??= new AsyncRelayCommand(
                async () =>
                {                       
                    // we don't want to automatically retry
                    if (polarityResultsViewModel.OverallPassed.GetValueOrDefault())
                    {
                        // The buttons are listed as StartText then Cancel, so a result of 1 means
                        // Cancel was chosen and nothing is sent; 0 falls through to the retry.
                        if(await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Polarity test already passed. Are you sure you want to run the test again?"), new List<string> { StartText, catalogProvider.CurrentCatalog.GetString("Cancel") }) == 1)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Are you sure you want to run the test again?"), new List<string> { StartText, catalogProvider.CurrentCatalog.GetString("Cancel") }) == 1)
                        {
                            return;
                        }
                    }

                    // Reached only after the user confirms; it asks the test to rerun every
                    // polarity, not just the failed ones.
                    test.PerformAction(new TestBlockAction(ETestBlockAction.RetryAll));
                },
                () => !TestIsActive
            );
        }

        private AsyncRelayCommand retryFailedCommand = null;
        public AsyncRelayCommand RetryFailedCommand 
        {
            get => retryFailedCommand ??= new AsyncRelayCommand(
                async () =>
                {
                    // "Start Polarity" is looked up directly here and is the same message id
                    // Update uses for StartText; choosing index 1, Cancel, returns without acting.
                    if (await this.dialogService.ShowMessageAsync(this.catalogProvider.CurrentCatalog.GetString("Are you sure you want to run any failed polarities again?"), new List<string> { this.catalogProvider.CurrentCatalog.GetString("Start Polarity"), this.catalogProvider.CurrentCatalog.GetString("Cancel") }) == 1)
                    {
                        return;
                    }

                    // Asks the test to rerun only the polarities that failed.
                    this.test.PerformAction(new TestBlockAction(ETestBlockAction.RetryFailed));
                },
                () => CanRetryFailed
            );
        }
        private AsyncRelayCommand<PolarityCableResultViewModel> retryPolarityCommand = null;
        /// <summary>
        /// Executable only for a non-null summary whose CanRetry is true, so the body can
        /// dereference its argument without a null check.
        /// </summary>
        public AsyncRelayCommand<PolarityCableResultViewModel> RetryPolarityCommand => retryPolarityCommand ??= new AsyncRelayCommand<PolarityCableResultViewModel>(
            async polarityCableResult =>
            {
                // Only an explicit false from the prompt stops the retry.
                if (await promptingService.DisplayRetryPolarityCablePromptAndGetResponseAsync(polarityCableResult, StartText) == false)
                {
                    return;
                }
                // The action receives the summary's Index minus one, so a summary with Index 3
                // produces a RetryPolarityAction for index 2.
                test.PerformAction(new RetryPolarityAction(polarityCableResult.Index - 1));
            }, 
            polarityCableResult => polarityCableResult is not null && polarityCableResult.CanRetry);
        #endregion

        #region IActivateableTestViewModel
        public async Task ActivateAsync(TestBlock testBlock)
        {
            // Results are activated before the messages are registered, so the results view model
            // is ready before any status arrives here.
            await Results.ActivateAsync(testBlock);
            Messenger.Send(new MeasurementModeChangedMessage(MeasurementMode));
            // Each handler receives the recipient as r and casts it back instead of capturing
            // this, so the handler lambdas hold no reference to the instance.
            Messenger.Register<FinishedStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleFinishedStatusMessage(m));
            Messenger.Register<TestStartedMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleTestStartedMessage(m));
            Messenger.Register<NoTestStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleNoTestStatusMessage(m));
            Messenger.Register<TestAbortedStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleTestAbortedStatusMessage(m));
            Messenger.Register<CableFailedStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleCableFailedStatusMessage(m));
            Messenger.Register<PolarityFailedStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandlePolarityFailedStatusMessage(m));
            Messenger.Register<PausedStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandlePausedStatusMessage(m));
            Messenger.Register<DUTResultsAlreadyExistStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleDUTResultsAlreadyExistStatusMessage(m));
            Messenger.Register<RunningStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleRunningStatusMessage(m));
            Messenger.Register<WaitingForStartStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleWaitingForStartStatusMessage(m));
            Messenger.Register<ErrorStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleErrorStatusMessage(m));
            Messenger.Register<RealTimeStatusMessage>(this, (r, m) => ((RunPolarityTestViewModel)r).HandleRealTimeStatusMessage(m));
            // Indexes Procedures[0], so the test block's specification must contain at least one
            // procedure, otherwise activation fails after all registrations are made.
            this.ShowRetryFailedOption = testBlock.Specification.Procedures[0].RetryFailedChannels;
        }

        /// <summary>
        /// Unregisters exactly the twelve message types registered in ActivateAsync, so a later
        /// activation starts with no registrations left over.
        /// </summary>
        public async Task InactivateAsync()
        {
            await Results.InactivateAsync();
            Messenger.Unregister<FinishedStatusMessage>(this);
            Messenger.Unregister<TestStartedMessage>(this);
            Messenger.Unregister<NoTestStatusMessage>(this);
            Messenger.Unregister<TestAbortedStatusMessage>(this);
            Messenger.Unregister<CableFailedStatusMessage>(this);
            Messenger.Unregister<PolarityFailedStatusMessage>(this);
            Messenger.Unregister<PausedStatusMessage>(this);
            Messenger.Unregister<DUTResultsAlreadyExistStatusMessage>(this);
            Messenger.Unregister<RunningStatusMessage>(this);
            Messenger.Unregister<WaitingForStartStatusMessage>(this);
            Messenger.Unregister<ErrorStatusMessage>(this);
            Messenger.Unregister<RealTimeStatusMessage>(this);
        }

        /// <summary>
        /// Clearing goes straight to the results view model; the summaries and TestPassed held here
        /// are left unchanged.
        /// </summary>
        public void ClearResults() => polarityResultsViewModel.ClearResults();

        /// <summary>
        /// The polarity test needs no preparation before starting, so this completes at once.
        /// </summary>
        public Task PrepareTestStartAsync() => Task.CompletedTask;
        #endregion

        #region Test Status Delegate Handlers
        /// <summary>
        /// The delegate handles the common finished state first; only then are TestPassed and the
        /// summaries updated from the same status.
        /// </summary>
        private void HandleFinishedStatusMessage(FinishedStatusMessage message)
        {
            testStateDelegate.HandleFinishedStatusMessage(message);
            TestPassed = message.Status.Passed;
            // Only statuses that carry polarity results produce summaries, one view model per
            // result, kept in the results' order.
            if (message.Status is IFinishedStatusWithPolarityResults r)
            {
                PolarityCableSummaries = r.PolarityResults
                    .Select(polarityCableResult => this.cableResultViewModelFactory.CreatePolarityCableResultViewModel(polarityCableResult))
                    .ToList();
            }
            else
            {
                // Any other finished status yields an empty list rather than null, so bound views
                // show no summaries instead of stale ones.
                PolarityCableSummaries = new List<PolarityCableResultViewModel>();
            }
        }
        /// <summary>
        /// The remaining handlers forward each message unchanged to the shared delegate, so their
        /// behavior is defined there.
        /// </summary>
        private void HandleTestStartedMessage(TestStartedMessage message) => testStateDelegate.HandleTestStartedMessage(message);
        private void HandleNoTestStatusMessage(NoTestStatusMessage message) => testStateDelegate.HandleNoTestStatusMessage(message);
        private void HandleTestAbortedStatusMessage(TestAbortedStatusMessage message) => testStateDelegate.HandleTestAbortedStatusMessage(message);
        private void HandleCableFailedStatusMessage(CableFailedStatusMessage message) => testStateDelegate.HandleCableFailedStatusMessage(message);
        private void HandlePolarityFailedStatusMessage(PolarityFailedStatusMessage message) => testStateDelegate.HandlePolarityFailedStatusMessage(message);
        private void HandlePausedStatusMessage(PausedStatusMessage message) => testStateDelegate.HandlePausedStatusMessage(message);
        private void HandleDUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatusMessage message) => testStateDelegate.HandleDUTResultsAlreadyExistStatusMessage(message);
        private void HandleRunningStatusMessage(RunningStatusMessage message) => testStateDelegate.HandleRunningStatusMessage(message);
        private void HandleWaitingForStartStatusMessage(WaitingForStartStatusMessage message) => testStateDelegate.HandleWaitingForStartStatusMessage(message);
        private void HandleErrorStatusMessage(ErrorStatusMessage message) => testStateDelegate.HandleErrorStatusMessage(message);
        private void HandleRealTimeStatusMessage(RealTimeStatusMessage message) => testStateDelegate.HandleRealTimeStatusMessage(message);
        #endregion
        #region IObserver<ICatalog>
        /// <summary>
        /// The catalog passed in is not used; the captions are always read from
        /// catalogProvider.CurrentCatalog.
        /// </summary>
        public void Update(ICatalog value)
        {
            FullRetryText = catalogProvider.CurrentCatalog.GetString("Retry");
            StartText = catalogProvider.CurrentCatalog.GetString("Start Polarity");
        }
        #endregion
    }
}
