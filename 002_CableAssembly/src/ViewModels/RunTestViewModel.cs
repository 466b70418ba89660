/*
 * Drives the run-test screen for a cable test: it holds the operator's serial number, length and
 * custom field entries, validates them, and starts, advances, aborts or switches the single shared
 * ITest through TestBlockAction calls. Almost all state changes arrive as messenger messages.
 * Status messages go to a TestStateDelegate and to the real-time view model, and some also
 * navigate to the real-time region or show a dialog whose chosen button becomes the next test
 * action. Test block changes pick the measurement or polarity child view model and then signal
 * testLoaded. External test and field pushes are request messages that run on the synchronization
 * service and wait on that signal before filling in fields and optionally starting. Command
 * enablement is recomputed by property setters that call NotifyCanExecuteChanged whenever a flag
 * they depend on changes.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.API;
using CableAssembly.Messages.Refresh;
using CableAssembly.Messages.Status;
using CableAssembly.Models;
using CableAssembly.Models.API;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Testing;
using CableAssembly.Properties;
using CableAssembly.ViewModels.Test_State;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using OpenCvSharp.WpfExtensions;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.Presentation.WindowsWPF;
using Cybevel.Core.Utility;
using Cybevel.Core.ViewModel;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Exceptions;
using Cybevel.TestPlanAutomation;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Represents the view shown when running a test.
    /// </summary>
    internal class RunTestViewModel : ViewModelBase, ITestStateViewModel
    {
        #region Fields

        // Services
        private readonly ICatalogProvider catalogProvider;
        /// <summary>
        /// Used only by the two select commands, which navigate into the "test" region, and by the
        /// status handlers, which navigate to the "realtime" region.
        /// </summary>
        private readonly INavigationService navigationService;
        private readonly IWpfDialogService dialogService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<RunTestViewModel> logger;
        private readonly INotificationService notificationService;
        /// <summary>
        /// Runs the external test and external field handlers through RunAsync so that they work on
        /// the context it provides rather than on the thread that sent the message.
        /// </summary>
        private readonly Cybevel.Core.Threading.ISynchronizationService synchronizationService;

        // Models
        private readonly IHardwareResolver hardwareResolver;
        /// <summary>
        /// The one test that every command and handler acts on. Actions, device assignment, plan
        /// and block changes and starts all go through it, and its TestPlan and TestBlock drive the
        /// description, custom fields and child view model choice.
        /// </summary>
        private readonly ITest internalTest;
        private readonly TestStation testStation;
        private readonly TestProcessor testProcessor;
        private readonly CustomFieldViewModelFactory customFieldViewModelFactory;
        /// <summary>
        /// Backing field for Test. It holds either runMeasurementTestViewModel or
        /// runPolarityTestViewModel, or null after ClearTestAsync, and is replaced only through
        /// SetTestAsync.
        /// </summary>
        private IRunTestViewModel testViewModel;

        // View Models
        private readonly RunMeasurementTestViewModel runMeasurementTestViewModel;
        private readonly RunPolarityTestViewModel runPolarityTestViewModel;
        private readonly RealTimeViewModel realTimeViewModel;
        private string testDescription;
        private string serialNumber;
        private List<CustomFieldViewModel> customFields;
        /// <summary>
        /// True from the start of StartCommand until a no-test or aborted status arrives outside
        /// preparation. While it is set, the plan and block can't be changed and external test or
        /// field pushes are rejected.
        /// </summary>
        private bool isRunningTestBlock;
        /// <summary>
        /// Backing field for TestIsActive. It is part of the NextDUT command's CanExecute
        /// condition.
        /// </summary>
        private bool performingMeasurements;
        /// <summary>
        /// Set after a status handler has navigated to the real-time view. It is cleared by
        /// TestIsFinishing and by the select commands, and it blocks both Start and NextDUT.
        /// Changing it directly raises no CanExecute notification.
        /// </summary>
        private bool showingRealTime;
        private bool finishingTest;
        private bool testIsRunning;
        private bool goingToNextDUT;
        private bool refreshInProgress;
        private bool hasMultipleTests;
        private string length;
        private bool mandatoryFieldsArePopulated;
        /// <summary>
        /// Manual-reset signal that HandleTestBlockChangedMessage sets when it finishes.
        /// HandleExternalTestMessage resets it before changing the plan and block, and then waits
        /// on it so that fields are filled only after the new block's view models exist.
        /// </summary>
        private readonly ManualResetEvent testLoaded;

        /// <summary>
        /// Set by AbortCommand and cleared when the aborted status arrives. While it is set, a
        /// save-partial-results status prompts the user instead of saving automatically.
        /// </summary>
        private bool emergencyAbort;

        private readonly Server server;
        private readonly DUTResultsAnalyzer dutResultsAnalyzer;

        private DUTCountViewModel dutCountViewModel;

        /// <summary>
        /// Takes this view model in its constructor. Most status messages are forwarded to it
        /// before any local handling.
        /// </summary>
        private readonly TestStateDelegate testStateDelegate;
        private readonly TestBlockActionToStringConverter testBlockActionToStringConverter;

        /// <summary>
        /// Command backing fields. Each command property builds its command on first read and
        /// returns the same instance afterwards.
        /// </summary>
        private AsyncRelayCommand startCommand;
        private RelayCommand nextDUTCommand;
        private RelayCommand abortCommand;
        private AsyncRelayCommand selectTestPlanCommand;
        private AsyncRelayCommand selectTestCommand;

        private readonly ReferenceTracker referenceTracker;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the injected services and child view models, then subscribes to every message
        /// type this view model reacts to. The initial flags leave no test running, preparing, or
        /// moving to the next DUT.
        /// </summary>
        public RunTestViewModel(Server server, ITest test, TestStation testStation, TestProcessor testProcessor, ReferenceTracker referenceTracker, DUTResultsAnalyzer dutResultsAnalyzer, RunMeasurementTestViewModel runMeasurementTestViewModel, RealTimeViewModel realTimeViewModel, RunPolarityTestViewModel runPolarityTestViewModel, CustomFieldViewModelFactory customFieldViewModelFactory, IHardwareResolver hardwareResolver, TestBlockActionToStringConverter testBlockActionToStringConverter, ICatalogProvider catalogProvider, IWpfDialogService dialogService, INavigationService navigationService, Cybevel.Core.Threading.ISynchronizationService synchronizationService, INotificationService notificationService, ILoggingService loggingService, ILogger<RunTestViewModel> logger)
        {
            this.server = server;
            this.internalTest = test;
            this.testProcessor = testProcessor;
            this.referenceTracker = referenceTracker;
            this.dutResultsAnalyzer = dutResultsAnalyzer;
            this.catalogProvider = catalogProvider;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.notificationService = notificationService;
            this.loggingService = loggingService;
            this.logger = logger;
            this.synchronizationService = synchronizationService;
            this.hardwareResolver = hardwareResolver;
            this.runMeasurementTestViewModel = runMeasurementTestViewModel;
            this.runPolarityTestViewModel = runPolarityTestViewModel;
            this.realTimeViewModel = realTimeViewModel;
            this.customFieldViewModelFactory = customFieldViewModelFactory;
            this.testStation = testStation;
            // The delegate receives this instance, so it can read and set state on this view model
            // when status messages are forwarded to it.
            this.testStateDelegate = new TestStateDelegate(this);
            this.testBlockActionToStringConverter = testBlockActionToStringConverter;
            // Created unsignalled, so any wait on it blocks until a test block change has been
            // fully handled.
            this.testLoaded = new ManualResetEvent(false);
            // Starts empty rather than null, so the validation, navigation and next-DUT loops over
            // custom fields work before any test block is loaded.
            this.CustomFields = new List<CustomFieldViewModel>();
            this.PreparingTest = false;
            this.GoingToNextDUT = false;
            // A default count view model exists even before any test is loaded, so StartCommand
            // can read its Enabled flag without a null check.
            this.dutCountViewModel = new DUTCountViewModel();

            // Each handler casts the recipient argument r back to this type instead of capturing
            // this, which keeps the lambdas free of captured state. The subscriptions are never
            // removed in this class.
            this.Messenger.Register<TestPlanChangedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleTestPlanChangedMessage(m));
            this.Messenger.Register<TestBlockChangedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleTestBlockChangedMessage(m));
            this.Messenger.Register<DevicesChangedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleDevicesChangedMessage(m));
            this.Messenger.Register<WaitingForStartStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleWaitingForStartStatusMessage(m));
            this.Messenger.Register<PausedStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandlePausedStatusMessage(m));
            this.Messenger.Register<DUTResultsAlreadyExistStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleDUTResultsAlreadyExistStatusMessage(m));
            this.Messenger.Register<CableFailedStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleCableFailedStatusMessage(m));
            this.Messenger.Register<ErrorStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleErrorStatusMessage(m));
            this.Messenger.Register<PolarityFailedStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandlePolarityFailedStatusMessage(m));
            this.Messenger.Register<NoTestStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleNoTestStatusMessage(m));
            this.Messenger.Register<TestAbortedStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleTestAbortedStatusMessage(m));
            this.Messenger.Register<TestStartedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleTestStartedMessage(m));
            this.Messenger.Register<FinishedStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleFinishedStatusMessage(m));
            this.Messenger.Register<RunningStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleRunningStatusMessage(m));
            this.Messenger.Register<RealTimeStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleRealTimeStatusMessage(m));
            this.Messenger.Register<TestActionPerformedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleTestActionPerformedMessage(m));
            this.Messenger.Register<CustomFieldValueChangedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleCustomFieldValueChangedMessage(m));
            this.Messenger.Register<MeasurementModeChangedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleMeasurementModeChangedMessage(m));
            this.Messenger.Register<ConfigureReferenceStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleConfigureReferenceStatusMessage(m));
            this.Messenger.Register<SavePartialResultsStatusMessage>(this, (r, m) => ((RunTestViewModel)r).HandleSavePartialResultsStatusMessage(m));
            this.Messenger.Register<RefreshStartedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleRefreshStartedMessage(m));
            this.Messenger.Register<RefreshFinishedMessage>(this, (r, m) => ((RunTestViewModel)r).HandleRefreshFinishedMessage(m));

            // These two are request messages. The handler's task is passed to Reply, so the sender
            // receives the response code or the accepted flag once the handler completes.
            this.Messenger.Register<ExternalTestMessage>(this, (r, m) => m.Reply(((RunTestViewModel)r).HandleExternalTestMessage(m)));
            this.Messenger.Register<ExternalFieldsMessage>(this, (r, m) => m.Reply(((RunTestViewModel)r).HandleExternalFieldsMessage(m)));

            this.TestIsActive = false;

            // Cleared here so that a save-partial-results status arriving before any abort is
            // saved without a prompt.
            this.emergencyAbort = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the view models.
        /// </summary>
        public override string Name => "Run Test";

        /// <summary>
        /// Gets the description of the current test.
        /// </summary>
        public string TestDescription
        {
            get => this.testDescription;
            // Set only by UpdateTestDescription. SetProperty raises the change notification for
            // the view.
            private set => this.SetProperty(ref this.testDescription, value);
        }

        /// <summary>
        /// Gets or sets the serial number of the current test.
        /// </summary>
        public string SerialNumber
        {
            get => this.serialNumber;
            set
            {
                // After the value is stored, validation runs and then the mandatory-field flag is
                // recomputed. Because validation runs after storing, an invalid value is still
                // kept but is marked with an error that disables Start.
                this.SetProperty(ref this.serialNumber, value);
                this.ValidateSerialNumber();
                this.UpdateMandatoryFieldsArePopulated();
            }
        }

        /// <summary>
        /// Gets or sets the length of the current test.
        /// </summary>
        public string Length
        {
            get => this.length;
            set
            {
                // Stored first, then validated against the current Test. A change of Test triggers
                // the same validation through Revalidate.
                this.SetProperty(ref this.length, value);
                this.ValidateLength();
                this.UpdateMandatoryFieldsArePopulated();
            }
        }

        /// <summary>
        /// Gets the custom fields of the current test.
        /// </summary>
        public List<CustomFieldViewModel> CustomFields
        {
            get => this.customFields;
            // Replaced as a whole list when the test block changes. Controls bound to it refresh
            // on the property change, not on edits to individual items.
            private set => this.SetProperty(ref this.customFields, value);
        }

        /// <summary>
        /// Gets a flag denoting whether or not the serial number and all custom fields are populated.
        /// </summary>
        public bool MandatoryFieldsArePopulated
        {
            get => this.mandatoryFieldsArePopulated;
            private set
            {
                this.SetProperty(ref this.mandatoryFieldsArePopulated, value);
                // Start depends on this flag, so every recomputation of it re-evaluates whether
                // Start is enabled.
                this.StartCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the current test.
        /// </summary>
        public IRunTestViewModel Test
        {
            get => this.testViewModel;
            private set => this.SetProperty(ref this.testViewModel, value);
        }

        /// <summary>
        /// Gets the DUT count for the current test.
        /// </summary>
        public DUTCountViewModel DUTCount
        {
            get => this.dutCountViewModel;
            private set => this.SetProperty(ref this.dutCountViewModel, value);
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not the test running is running.
        /// </summary>
        public bool IsRunningTestBlock
        {
            get => this.isRunningTestBlock;
            private set
            {
                // While a block runs, both select commands become disabled, so the plan or block
                // can't change under a running test.
                this.SetProperty(ref this.isRunningTestBlock, value);
                this.SelectTestCommand.NotifyCanExecuteChanged();
                this.SelectTestPlanCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets a boolean flag denoting whether or not the test is active.
        /// </summary>
        public bool TestIsActive
        {
            // Reads and writes the performingMeasurements field. Its setter notifies no command,
            // so NextDUT's enablement is refreshed only when another setter raises a notification.
            get => this.performingMeasurements;
            set => this.SetProperty(ref this.performingMeasurements, value);
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not the test is finishing.
        /// </summary>
        public bool TestIsFinishing
        {
            get => this.finishingTest;
            set
            {
                // Finishing also leaves the real-time view state. It re-enables SelectTest, which
                // is allowed while finishing even though the block is still running.
                this.SetProperty(ref this.finishingTest, value);
                this.showingRealTime = false;
                this.SelectTestCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not the start command can currently be run.
        /// </summary>
        public bool TestIsRunning
        {
            get => this.testIsRunning;
            set
            {
                // Start is disabled while this is true.
                this.SetProperty(ref this.testIsRunning, value);
                this.StartCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not the to move to the next DUT can currently be run.
        /// </summary>
        private bool GoingToNextDUT
        {
            get => this.goingToNextDUT;
            set
            {
                // The NextDUT command disables itself for the duration of its own execution
                // through this flag.
                this.SetProperty(ref this.goingToNextDUT, value);
                this.NextDUTCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not the test block has multiple tests.
        /// </summary>
        public bool HasMultipleTests
        {
            get => this.hasMultipleTests;
            private set
            {
                // True only when the current plan has more than one test block. It is set in
                // HandleTestPlanChangedMessage.
                this.SetProperty(ref this.hasMultipleTests, value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag denoting whether or not a refresh is in progress.
        /// </summary>
        public bool RefreshInProgress
        {
            get => this.refreshInProgress;
            private set
            {
                // During a refresh the select commands and Start are all disabled.
                // HandleExternalTestMessage also polls this flag and waits until it clears.
                this.SetProperty(ref this.refreshInProgress, value);
                this.SelectTestCommand.NotifyCanExecuteChanged();
                this.SelectTestPlanCommand.NotifyCanExecuteChanged();
                this.StartCommand.NotifyCanExecuteChanged();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the command to abort a running test.
        /// </summary>
        public RelayCommand AbortCommand
        {
            get
            {
                if (this.abortCommand == null)
                {
                    // CanExecute is always true, so abort stays available in every state.
                    this.abortCommand = new RelayCommand(
                        () =>
                        {
                            // Set before the abort action so that a save-partial-results status
                            // raised during the abort finds the flag and asks the user whether to
                            // save or abort.
                            emergencyAbort = true;
                            this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.Abort));
                        },
                        () => { return true; });
                }

                return this.abortCommand;
            }
        }

        /// <summary>
        /// Gets the command to move to the next DUT.
        /// </summary>
        public RelayCommand NextDUTCommand
        {
            get
            {
                if (this.nextDUTCommand == null)
                {
                    this.nextDUTCommand = new RelayCommand(
                        () =>
                        {
                            // Disabling the command first prevents a second press from ending the
                            // block and advancing the DUT twice.
                            this.GoingToNextDUT = true;
                            try
                            {
                                // Ends the current block and then prepares the fields for the next
                                // DUT. Any exception from either call is swallowed, so the flag is
                                // always cleared afterwards.
                                this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.End));
                                this.NextDUT();
                            }
                            catch { } // Ignore any exceptions that occur

                            this.GoingToNextDUT = false;
                        },
                        () => { return !this.GoingToNextDUT && !this.TestIsActive && !this.showingRealTime; });
                }

                return this.nextDUTCommand;
            }
        }

        /// <summary>
        /// Gets the command to navigate to the select test plan view model.
        /// </summary>
        public AsyncRelayCommand SelectTestPlanCommand
        {
            get
            {
                if (this.selectTestPlanCommand == null)
                {
                    this.selectTestPlanCommand = new AsyncRelayCommand(
                        async () =>
                        {
                            // Opens a change transaction on the test before leaving this view.
                            // HandleExternalTestMessage discards such a transaction if one is
                            // still open when a test is pushed.
                            this.internalTest.StartChanges();

                            await this.navigationService.NavigateToAsync<SelectTestPlanViewModel>("test");
                            // Cleared only after navigation completes, because the "test" region
                            // now shows the selection view instead of the real-time view.
                            this.showingRealTime = false;
                        },
                        () => { return !this.IsRunningTestBlock && !this.RefreshInProgress; });
                }

                return this.selectTestPlanCommand;
            }
        }

        /// <summary>
        /// Gets the command to navigate to the select test view model.
        /// </summary>
        public AsyncRelayCommand SelectTestCommand
        {
            get
            {
                if (this.selectTestCommand == null)
                {
                    this.selectTestCommand = new AsyncRelayCommand(
                        async () =>
                        {
                            this.internalTest.StartChanges();

                            await this.navigationService.NavigateToAsync<SelectTestViewModel>("test");
                            this.showingRealTime = false;
                        },
                        () => { return !this.RefreshInProgress && (!this.IsRunningTestBlock || this.TestIsFinishing); });
                }

                return this.selectTestCommand;
            }
        }

        /// <summary>
        /// Gets the command to start the test.
        /// </summary>
        public AsyncRelayCommand StartCommand
        {
            get
            {
                if (this.startCommand == null)
                {
                    this.startCommand = new AsyncRelayCommand(
                        async () =>
                        {
                            // These are built on every start but added to the values only when
                            // their conditions below hold. "Length" matches the field excluded
                            // from CustomFields in HandleTestBlockChangedMessage.
                            CustomFieldValue lengthField = new CustomFieldValue("Length");
                            CustomFieldValue dutCount = new CustomFieldValue("DUT Count");

                            // If either device is unset, both are resolved again from the station
                            // for the current block just before starting.
                            if (this.internalTest.Device == null || this.internalTest.SecondDevice == null)
                            {
                                (IDevice, IDevice) devices = this.hardwareResolver.GetTestBlockCapableDevices(this.testStation, this.internalTest.TestBlock);
                                this.internalTest.SetDevices(devices.Item1, devices.Item2);
                            }

                            // Both flags are set before preparation. PreparingTest keeps no-test
                            // and aborted status messages raised during preparation from clearing
                            // IsRunningTestBlock, which also keeps the select commands disabled
                            // meanwhile.
                            this.IsRunningTestBlock = true;
                            this.PreparingTest = true;
                            try
                            {
                                // If preparation throws, the catch clears both flags and rethrows,
                                // so the command's task faults and no start is sent to the test.
                                await this.Test.PrepareTestStartAsync();
                            }
                            catch
                            {
                                // A failed preparation starts no test, so both flags are cleared.
                                this.PreparingTest = false;
                                this.IsRunningTestBlock = false;
                                throw;
                            }
                            this.PreparingTest = false;

                            // Snapshot of each custom field's value at the moment of starting.
                            // Length and DUT count entries are appended to this list after it.
                            List<CustomFieldValue> customFieldValues = this.CustomFields.Select(customField => customField.CustomFieldValue).ToList();

                            // The length is sent as a custom field value only when the current
                            // child test asks for user-entered length. ValidateLength has already
                            // made sure it parses as a positive number.
                            if (this.Test.RequiresUserInputLength)
                            {
                                lengthField.Value = this.Length;
                                customFieldValues.Add(lengthField);
                            }

                            // With counting enabled, a polarity-only run resets the counter and
                            // sends no count. Any other mode sends the current count, for example
                            // "3" when Count is 3.
                            if (this.dutCountViewModel.Enabled)
                            {
                                if (this.Test.MeasurementMode.Equals(EMeasurementMode.PolarityOnly))
                                {
                                    this.dutCountViewModel.Reset();
                                }
                                else
                                {
                                    dutCount.Value = this.dutCountViewModel.Count.ToString();
                                    customFieldValues.Add(dutCount);
                                }
                            }

                            // The measurement mode comes from the child test view model, and the
                            // serial number and field values come from this view model.
                            this.internalTest.Start(this.Test.MeasurementMode, this.SerialNumber, customFieldValues);
                            // The TestStartedMessage is also received by this instance, which
                            // forwards it to the state delegate.
                            this.Messenger.Send(new TestStartedMessage(this.Test.MeasurementMode));
                        },
                        () =>
                        {
                            // Start needs hardware able to run the block, valid mandatory fields,
                            // no refresh, no run already flagged, and the real-time view not being
                            // shown. The hardware check runs on every re-evaluation.
                            return this.hardwareResolver.CanStationRunTestBlock(this.testStation, this.internalTest.TestBlock) &&
                                this.MandatoryFieldsArePopulated && !this.RefreshInProgress && !this.TestIsRunning && !this.showingRealTime;
                        });
                }

                return this.startCommand;
            }
        }

        /// <summary>
        /// Gets or sets a flag denoting whether the app is preparing a test. Especially relevant for when measuring polarity with reference when configuring the reference.
        /// </summary>
        private bool PreparingTest { get; set; }

        #endregion

        #region View Model Methods

        /// <inheritdoc/>
        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            // The base runs first. Each custom field and then the active child test get the same
            // navigation notification, and a null Test is replaced by a completed task.
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            foreach (CustomFieldViewModel customField in this.CustomFields)
            {
                await customField.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            }

            await (this.Test?.HandleNavigatingToAsync(isForwardNavigation, cancellationToken) ?? Task.CompletedTask);
        }

        /// <inheritdoc/>
        public override async Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingFromAsync(isForwardNavigation, cancellationToken);
            // Custom fields aren't notified when leaving; only the base and the child test are.
            await (this.Test?.HandleNavigatingFromAsync(isForwardNavigation, cancellationToken) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Clears the appropriate fields to get ready to test the next DUT.
        /// </summary>
        private void NextDUT()
        {
            // With auto-increment on, a block whose name contains 'B' but not 'A' and that isn't a
            // polarity block gets its serial decremented. For example, a block named "B2" on an
            // IL/RL block decrements, while "AB" or any other name increments.
            if (this.internalTest.TestPlan.WizardData.AutoIncrement &&
                this.internalTest.TestBlock.Name.Contains('B') &&
                !this.internalTest.TestBlock.Name.Contains('A') &&
                this.internalTest.TestBlock.Type != ETestBlockType.Polarity)
            {
                this.SerialNumber = this.SerialNumber.Decrement();
            }
            else if (this.internalTest.TestPlan.WizardData.AutoIncrement)
            {
                this.SerialNumber = this.SerialNumber.Increment();
            }
            else
            {
                // Without auto-increment the serial is cleared. Through the SerialNumber setter
                // this creates an empty-serial error, unless the mode is polarity-only, and that
                // error disables Start until a new serial is entered.
                this.SerialNumber = string.Empty;
            }

            // Increment runs before clearing, so a field with both flags ends up empty.
            foreach (CustomFieldViewModel customField in this.CustomFields)
            {
                if (customField.AutoIncrement)
                {
                    customField.Value = customField.Value.Increment();
                }

                if (customField.AutoClear)
                {
                    customField.Value = string.Empty;
                }
            }

            // The message is sent before the child test clears its results, so listeners handle it
            // while the previous DUT's results are still present.
            this.Messenger.Send(new NextDUTMessage());
            this.Test.ClearResults();
        }

        /// <summary>
        /// Updates the test description based upon the current test plan and test block.
        /// </summary>
        private void UpdateTestDescription()
        {
            // Builds "plan block". For a plan "P1" and block "B2" the result is "P1 B2". With no
            // plan but a block it is " B2" with a leading space, and with neither it is empty.
            string description = string.Empty;
            if (this.internalTest != null)
            {
                if (this.internalTest.TestPlan != null)
                {
                    description += this.internalTest.TestPlan.Name;
                }

                if (this.internalTest.TestBlock != null)
                {
                    description += " " + this.internalTest.TestBlock.Name;
                }
            }

            this.TestDescription = description;
        }

        /// <summary>
        /// Updates whether or not all mandatory fields are populated.
        /// </summary>
        private void UpdateMandatoryFieldsArePopulated()
        {
            // HasErrors covers the errors recorded for SerialNumber and Length by the two Validate
            // methods. Any custom field with an error also makes this false.
            this.MandatoryFieldsArePopulated = !this.HasErrors && !this.CustomFields.Any(customField => customField.HasErrors);
        }

        /// <summary>
        /// Validates the serial number and updates the error status.
        /// </summary>
        private void ValidateSerialNumber()
        {
            string propertyName = nameof(this.SerialNumber);
            // Old errors for the property are always cleared first, so a value that becomes valid,
            // or a mode that needs no serial, leaves no stale error.
            this.ClearErrors(propertyName);

            // With no child test, or in polarity-only mode, the serial isn't required, so any
            // value, including empty, is accepted.
            if ((this.Test is null) || (this.Test.MeasurementMode == EMeasurementMode.PolarityOnly))
            {
                return;
            }

            // An empty or null serial is one error. Otherwise only the first and last characters
            // are checked, so " ABC" or "ABC " is rejected while "A B" is accepted.
            if (string.IsNullOrEmpty(this.SerialNumber))
            {
                this.AddError(propertyName, "Serial number cannot be empty.");
            }
            else if (char.IsWhiteSpace(this.SerialNumber[0]) || char.IsWhiteSpace(this.SerialNumber[this.SerialNumber.Length - 1]))
            {
                this.AddError(propertyName, "Serial number cannot have leading or trailing whitespace.");
            }
        }

        /// <summary>
        /// Validates the length and updates the error status.
        /// </summary>
        private void ValidateLength()
        {
            string propertyName = nameof(this.Length);
            this.ClearErrors(propertyName);

            // Length is validated only when the child test requires user input for it.
            if (this.Test is null || !this.Test.RequiresUserInputLength)
            {
                return;
            }

            // Parsing uses the invariant culture with float style, so "2.5" and "1e3" (1000)
            // parse, "2,5" fails as not a number, and "0" or "-1" parse but fail the
            // greater-than-zero check.
            if (string.IsNullOrEmpty(this.Length))
            {
                this.AddError(propertyName, "Length cannot be empty.");
            }
            else if (!double.TryParse(this.Length, NumberStyles.Float, CultureInfo.InvariantCulture, out double length))
            {
                this.AddError(propertyName, "Length must be a number.");
            }
            else if (length <= 0)
            {
                this.AddError(propertyName, "Length must be greater than zero.");
            }
        }

        /// <summary>
        /// Reruns both validations and recomputes the mandatory flag. This is used when Test or the
        /// measurement mode changes, since either can change which fields are required.
        /// </summary>
        private void Revalidate()
        {
            this.ValidateSerialNumber();
            this.ValidateLength();
            this.UpdateMandatoryFieldsArePopulated();
        }

        /// <summary>
        /// Sets the current test to the given test.
        /// </summary>
        /// <param name="test">The test to set.</param>
        private async Task SetTestAsync(IRunTestViewModel test)
        {
            // The previous child test and the real-time view are deactivated before the new one is
            // assigned.
            await this.ClearTestAsync();
            this.Test = test;
            // Both child test view models are cast to IActivateableTestViewModel here and in
            // ClearTestAsync. Each is activated with the test block that is current at this
            // moment.
            await ((IActivateableTestViewModel)this.Test).ActivateAsync(this.internalTest.TestBlock);
            await this.realTimeViewModel.ActivateAsync(this.internalTest.TestBlock);

            // The new child decides whether serial and length are required, so existing entries
            // are validated again against it.
            this.Revalidate();
        }

        /// <summary>
        /// Clears the current test.
        /// </summary>
        private async Task ClearTestAsync()
        {
            // The real-time view model is deactivated even when no child test was set.
            if (this.Test != null)
            {
                await ((IActivateableTestViewModel)this.Test).InactivateAsync();
            }

            await this.realTimeViewModel.InactivateAsync();
            this.Test = null;
        }

        /// <summary>
        /// Updates the devices being used by the current test.
        /// </summary>
        private void UpdateTestDevice()
        {
            (IDevice, IDevice) devices = (null, null);
            // Devices are looked up only when a block is loaded. A missing first device, including
            // when no block is loaded, clears the devices on the test.
            if (this.internalTest.TestBlock != null)
            {
                devices = this.hardwareResolver.GetTestBlockCapableDevices(this.testStation, this.internalTest.TestBlock);
            }

            if (devices.Item1 == null)
            {
                this.internalTest.ClearDevices();
            }
            else
            {
                this.internalTest.SetDevices(devices.Item1, devices.Item2);
            }
        }

        #endregion

        #region Message Handling Methods

        /// <summary>
        /// Handles the Test Plan Changed Message.
        /// </summary>
        /// <param name="message">The message containing the new test plan.</param>
        private void HandleTestPlanChangedMessage(TestPlanChangedMessage message)
        {
            // Going through the property setters runs validation, so the cleared serial and length
            // can show errors until new values are entered.
            this.SerialNumber = string.Empty;

            this.Length = string.Empty;

            if (this.internalTest.TestPlan != null)
            {
                // For example, a plan with two test blocks sets this to true, and a plan with one
                // block or no plan sets it to false.
                this.HasMultipleTests = this.internalTest.TestPlan.TestBlocks.Count() > 1;
            }
            else
            {
                this.HasMultipleTests = false;
            }

            this.UpdateTestDescription();
        }

        /// <summary>
        /// Handles the Test Block Changed Message.
        /// </summary>
        /// <param name="message">The message containing the new test block.</param>
        private async void HandleTestBlockChangedMessage(TestBlockChangedMessage message)
        {
            // A running block is ended first. The handler then polls every 100 ms until finishing
            // is over before it rebuilds the fields and the child test.
            if (this.IsRunningTestBlock)
            {
                this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.End));

                while (this.TestIsFinishing)
                {
                    await Task.Delay(100);
                }
            }

            if (message.NewTestBlock != null)
            {
                // The old list is kept so that values can be carried over by field name when only
                // the block changed within the same plan.
                List<CustomFieldViewModel> oldCustomFields = this.CustomFields;
                // The "Length" custom field is left out because length is handled by the Length
                // property and added back as a custom field value by StartCommand.
                this.CustomFields = this.customFieldViewModelFactory.CreateCustomFieldViewModels(this.internalTest.TestPlan.WizardData.CustomFields.Where(customField => customField.Name != "Length"));

                // After a plan change no values are copied. Within the same plan, each new field
                // takes the value of the old field with the same name, if there is one.
                if (!message.TestPlanChanged)
                {
                    this.CustomFields.ForEach(customField =>
                    {
                        CustomFieldViewModel oldCustomField = oldCustomFields.FirstOrDefault(oldCustomField => oldCustomField.Name == customField.Name);
                        if (oldCustomField is not null)
                        {
                            customField.Value = oldCustomField.Value;
                        }
                    });
                }

                this.UpdateTestDescription();
                // Devices are resolved for the new block before the child view model is activated.
                this.UpdateTestDevice();

                // IL/RL and combined blocks use the measurement view model, and polarity blocks
                // use the polarity view model. Any other type leaves the previous child test in
                // place.
                switch (message.NewTestBlock.Type)
                {
                    case ETestBlockType.ILRL:
                    case ETestBlockType.PolarityAndILRL:
                        await this.SetTestAsync(this.runMeasurementTestViewModel);
                        break;
                    case ETestBlockType.Polarity:
                        await this.SetTestAsync(this.runPolarityTestViewModel);
                        break;
                }
            }
            else
            {
                // With no block, the fields are emptied and the child test and real-time view are
                // deactivated.
                this.CustomFields = new List<CustomFieldViewModel>();
                await this.ClearTestAsync();
            }

            // Signalled at the end on both paths, which releases the wait in
            // HandleExternalTestMessage.
            this.testLoaded.Set();
        }

        /// <summary>
        /// Handles the Devices Changed Message.
        /// </summary>
        /// <param name="message">The message indicating the devices have changed.</param>
        private void HandleDevicesChangedMessage(DevicesChangedMessage message)
        {
            // A device change can change whether the station can run the block, so Start's
            // CanExecute is evaluated again.
            this.UpdateTestDevice();
            this.StartCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Handles the Waiting For Start Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandleWaitingForStartStatusMessage(WaitingForStartStatusMessage message)
        {
            // The waiting-for-start, paused, results-exist and cable-failed handlers all follow
            // the same order: update the state delegate and the real-time view model, navigate to
            // the real-time region, and then mark it as shown.
            this.testStateDelegate.HandleWaitingForStartStatusMessage(message);
            this.realTimeViewModel.HandleWaitingForStartStatusMessage(message);
            await this.navigationService.NavigateToAsync<RealTimeViewModel>("realtime");
            this.showingRealTime = true;
        }

        /// <summary>
        /// Handles the Paused Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandlePausedStatusMessage(PausedStatusMessage message)
        {
            this.testStateDelegate.HandlePausedStatusMessage(message);
            this.realTimeViewModel.HandlePausedStatusMessage(message);
            await this.navigationService.NavigateToAsync<RealTimeViewModel>("realtime");
            this.showingRealTime = true;
        }

        /// <summary>
        /// Handles the DUT Results Already Exist Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandleDUTResultsAlreadyExistStatusMessage(DUTResultsAlreadyExistStatusMessage message)
        {
            this.testStateDelegate.HandleDUTResultsAlreadyExistStatusMessage(message);
            this.realTimeViewModel.HandleDUTResultsAlreadyExistStatusMessage(message);
            await this.navigationService.NavigateToAsync<RealTimeViewModel>("realtime");
            this.showingRealTime = true;
        }

        /// <summary>
        /// Handles the Cable Failed Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandleCableFailedStatusMessage(CableFailedStatusMessage message)
        {
            this.testStateDelegate.HandleCableFailedStatusMessage(message);
            this.realTimeViewModel.HandleCableFailedStatusMessage(message);
            await this.navigationService.NavigateToAsync<RealTimeViewModel>("realtime");
            this.showingRealTime = true;
        }

        /// <summary>
        /// Handles the Error Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandleErrorStatusMessage(ErrorStatusMessage message)
        {
            // Unlike the other status handlers, an error leaves the real-time region when possible
            // before it shows the dialog.
            this.testStateDelegate.HandleErrorStatusMessage(message);

            if (this.navigationService.CanGoBack("realtime"))
            {
                await this.navigationService.GoBackAsync("realtime");
            }

            // Button labels are built in the same order as AvailableActions, so the index returned
            // by the dialog maps straight back to an action.
            List<string> actions = message.Status.AvailableActions.Select(action => this.testBlockActionToStringConverter.Convert(action)).ToList();

            int selectedIndex;
            // Polarity mapping failures show one detector image per mapping entry, ambient light
            // failures show a single image, and any other error shows only the message.
            if (message.Status.Exception is PolarityMappingFailedException pole)
            {
                selectedIndex = await this.dialogService.ShowErrorAsync(
                    message.Status.Message,
                    actions,
                    pole.PolarityMappingDetectorImages.Select(polarityMappingDetectorImage => polarityMappingDetectorImage.ToBitmapSource()).ToList(),
                    this.catalogProvider.CurrentCatalog.GetString("Detector"),
                    this.catalogProvider.CurrentCatalog.GetString("Operation Failed"));
            }
            else if (message.Status.Exception is AmbientLightDetectedException als)
            {
                selectedIndex = await this.dialogService.ShowErrorAsync(
                    message.Status.Message,
                    actions,
                    als.AmbientLightImage.ToBitmapSource(),
                    this.catalogProvider.CurrentCatalog.GetString("Operation Failed"));
            }
            else
            {
                selectedIndex = await this.dialogService.ShowErrorAsync(
                    message.Status.Message,
                    actions,
                    this.catalogProvider.CurrentCatalog.GetString("Error!"));
            }

            // For example, if AvailableActions is [Retry, Abort] and the user picks the second
            // button, the index is 1 and Abort is sent to the test.
            this.internalTest.PerformAction(new TestBlockAction(message.Status.AvailableActions[selectedIndex]));
        }

        /// <summary>
        /// Handles the Polarity Failed Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandlePolarityFailedStatusMessage(PolarityFailedStatusMessage message)
        {
            this.testStateDelegate.HandlePolarityFailedStatusMessage(message);

            List<string> actions = message.Status.AvailableActions.Select(action => this.testBlockActionToStringConverter.Convert(action)).ToList();

            // Same index mapping as the error dialog, with a fixed translated message instead of
            // the status text.
            int selectedIndex = await this.dialogService.ShowMessageAsync(
                this.catalogProvider.CurrentCatalog.GetString("Polarity failed."),
                actions);
            this.internalTest.PerformAction(new TestBlockAction(message.Status.AvailableActions[selectedIndex]));
        }

        /// <summary>
        /// Handles the No Test Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private void HandleNoTestStatusMessage(NoTestStatusMessage message)
        {
            this.testStateDelegate.HandleNoTestStatusMessage(message);
            // During StartCommand's preparation, a no-test status leaves the running flag set, so
            // the start sequence keeps control.
            if (!this.PreparingTest)
            {
                this.IsRunningTestBlock = false;
                // After a polarity-only run that needs user-entered length, the length is cleared
                // and so must be typed again for the next run.
                if (this.Test?.MeasurementMode == EMeasurementMode.PolarityOnly && this.Test.RequiresUserInputLength)
                {
                    this.Length = string.Empty;
                }
            }
        }

        /// <summary>
        /// Handles the Test Aborted Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private void HandleTestAbortedStatusMessage(TestAbortedStatusMessage message)
        {
            // The abort has arrived, so later save-partial-results statuses go back to saving
            // automatically.
            this.emergencyAbort = false;
            this.testStateDelegate.HandleTestAbortedStatusMessage(message);
            // As with no-test, an abort during preparation doesn't clear the running flag.
            // StartCommand's catch clears it if preparation fails.
            if (!this.PreparingTest)
            {
                this.IsRunningTestBlock = false;
            }
        }
        /// <summary>
        /// Handles the Custom Field Value Changed Message.
        /// </summary>
        /// <param name="message">The message containing the custom field that changed.</param>
        private void HandleCustomFieldValueChangedMessage(CustomFieldValueChangedMessage message)
        {
            // A custom field's value changed, so its error state may have changed too.
            this.UpdateMandatoryFieldsArePopulated();
        }

        /// <summary>
        /// Handles the Measurement Mode Changed Message.
        /// </summary>
        /// <param name="message">The message containing the measurement mode.</param>
        private void HandleMeasurementModeChangedMessage(MeasurementModeChangedMessage message)
        {
            // Each custom field gets the mode change first. Revalidate runs after them so it sees
            // their updated error states.
            this.StartCommand.NotifyCanExecuteChanged();

            foreach (CustomFieldViewModel customField in this.CustomFields)
            {
                customField.HandleMeasurementModeChangedMessage(message);
            }

            // A switch to or from polarity-only changes whether the serial number is required.
            this.Revalidate();
        }

        /// <summary>
        /// Handles the Refresh Started Message.
        /// </summary>
        /// <param name="message">The message indicating a refresh has started.</param>
        private void HandleRefreshStartedMessage(RefreshStartedMessage message)
        {
            // The RefreshInProgress setter re-evaluates the select and start commands.
            this.RefreshInProgress = true;
        }

        /// <summary>
        /// Handles the Refresh Finished Message.
        /// </summary>
        /// <param name="message">The message indicating a refresh has finished.</param>
        private void HandleRefreshFinishedMessage(RefreshFinishedMessage message)
        {
            this.RefreshInProgress = false;
        }

        /// <summary>
        /// Handles the Test Started Message.
        /// </summary>
        /// <param name="message">The message indicating the test has started.</param>
        private void HandleTestStartedMessage(TestStartedMessage message)
        {
            // The started, finished, running and real-time status handlers do no local work and
            // only forward to the state delegate.
            this.testStateDelegate.HandleTestStartedMessage(message);
        }

        /// <summary>
        /// Handles the Finished Status Message.
        /// </summary>
        /// <param name="message">The message indicating the test has finished.</param>
        private void HandleFinishedStatusMessage(FinishedStatusMessage message)
        {
            this.testStateDelegate.HandleFinishedStatusMessage(message);
        }

        /// <summary>
        /// Handles the Running Status Message.
        /// </summary>
        /// <param name="message">The message indicating the test is running.</param>
        private void HandleRunningStatusMessage(RunningStatusMessage message)
        {
            this.testStateDelegate.HandleRunningStatusMessage(message);
        }

        /// <summary>
        /// Handles the Real Time Status Message.
        /// </summary>
        /// <param name="message">The message indicating the test is in real time.</param>
        private void HandleRealTimeStatusMessage(RealTimeStatusMessage message)
        {
            this.testStateDelegate.HandleRealTimeStatusMessage(message);
        }

        /// <summary>
        /// Handles the Configure Reference Status Message.
        /// </summary>
        /// <param name="message">The message indicating to configure the reference.</param>
        private async void HandleConfigureReferenceStatusMessage(ConfigureReferenceStatusMessage message)
        {
            // With no tracked reference there is nothing to configure, so the test continues
            // without asking the user.
            if (!this.referenceTracker.HasTrackedReference)
            {
                this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.Continue));
                return;
            }

            // Same label-to-action index mapping as the other status dialogs.
            List<string> actions = message.Status.AvailableActions.Select(action => this.testBlockActionToStringConverter.Convert(action)).ToList();

            int selectedIndex = await this.dialogService.ShowMessageAsync(
                message.Status.Message,
                actions);

            this.internalTest.PerformAction(new TestBlockAction(message.Status.AvailableActions[selectedIndex]));
        }

        /// <summary>
        /// Handles the External Test Message.
        /// </summary>
        /// <param name="message">The message containing the test to load.</param>
        private async Task<EExternalTestMessageResponse> HandleExternalTestMessage(ExternalTestMessage message)
        {
            // These locals are captured by the lambda and filled in by whichever branch rejects
            // the pushed test.
            string errorMessage = string.Empty;
            string untranslatedMessage = string.Empty;
            EExternalTestMessageResponse validationFailureResponse = EExternalTestMessageResponse.TestLoaded;

            // The whole load runs inside the synchronization service, and its return value becomes
            // the response sent back to the sender.
            return await this.synchronizationService.RunAsync(async () =>
            {
                ExternalTestValidationResult externalTestValidationResult;

                // Wait for any refresh to finish
                while (this.RefreshInProgress)
                {
                    await Task.Delay(100);
                }

                // A finishing test is ended and the fields advanced as if the operator had pressed
                // next DUT, and the handler then waits for finishing to clear.
                if (this.TestIsFinishing)
                {
                    this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.End));
                    this.NextDUT();

                    while (this.TestIsFinishing)
                    {
                        await Task.Delay(100);
                    }
                }

                // Only perform the rest of the steps if a test is not running
                if (!this.IsRunningTestBlock)
                {
                    // Cleared before validation so that only a block change after this point can
                    // release the later wait.
                    this.testLoaded.Reset();

                    try
                    {
                        // A validation exception is logged, written to the log service and shown
                        // as a notification, then rethrown, so the request's task faults instead
                        // of returning a response code.
                        externalTestValidationResult = await this.testProcessor.ValidateExternalTestAsync(message.Test, this.testStation);
                    }
                    catch (Exception ex)
                    {
                        errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan but an unexpected error occurred.");
                        this.logger.LogError(ex, "Could not load pushed test. An external source pushed a test plan but an unexpected error occurred.");
                        this.loggingService.Log(ELogLevel.Error, errorMessage);
                        await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                        throw;
                    }
                }
                else
                {
                    errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan but another test is currently in progress.");
                    this.logger.LogError("Could not load pushed test. An external source pushed a test plan but another test is currently in progress.");
                    this.loggingService.Log(ELogLevel.Error, errorMessage);
                    await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                    // A block that is still running, and not just finishing, rejects the push with
                    // a distinct response.
                    return EExternalTestMessageResponse.TestAlreadyInProgress;
                }

                if (externalTestValidationResult.TestIsValid)
                {
                    if (message.Test.LoadExistingResults is true)
                    {
                        // When existing results are to be loaded, the latest results for the
                        // serial number are fetched and checked against the pushed block. Missing
                        // results and results from a different plan each reject the push with
                        // their own code.
                        CombinedDUTResults latestDUTResults = await this.server.GetLatestResultsForDUTAsync(message.Test.DUTSerialNumber);
                        EDUTResultsStateForTestBlock dutResultsStateForTestBlock = this.dutResultsAnalyzer.DetermineDUTResultsStateForTestBlock(latestDUTResults, externalTestValidationResult.TestBlock);

                        if (dutResultsStateForTestBlock == EDUTResultsStateForTestBlock.NoDUTResultsExistForTestBlock)
                        {
                            errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan for an existing serial number but there are no existing results for the serial number.");
                            this.logger.LogError("Could not load pushed test. An external source pushed a test plan for an existing serial number but there are no existing results for the serial number.");
                            this.loggingService.Log(ELogLevel.Error, errorMessage);
                            await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                            return EExternalTestMessageResponse.NoDUTResultsExistForTestBlock;
                        }

                        if (dutResultsStateForTestBlock == EDUTResultsStateForTestBlock.DUTResultsExistForDifferentTestPlan)
                        {
                            errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan for an existing serial number but the existing results for the serial number are from a different test.");
                            this.logger.LogError("Could not load pushed test. An external source pushed a test plan for an existing serial number but the existing results for the serial number are from a different test.");
                            this.loggingService.Log(ELogLevel.Error, errorMessage);
                            await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                            return EExternalTestMessageResponse.DUTResultsExistForDifferentTestPlan;
                        }
                    }

                    // Reset again right before the change, so a signal raised by any block change
                    // during the awaits above can't release the wait early.
                    this.testLoaded.Reset();

                    // Dispose of change transaction if one is in progress
                    if (this.internalTest.ChangeTransactionInProgress)
                    {
                        // Drops any change transaction that was left open by the select commands,
                        // so the pushed plan and block replace it.
                        this.internalTest.DiscardChangeTransaction();
                    }

                    // This view model doesn't set testLoaded directly here. Only
                    // HandleTestBlockChangedMessage sets it, at its end.
                    this.internalTest.SetTestPlanAndTestBlock(externalTestValidationResult.TestPlan, externalTestValidationResult.TestBlock);

                    // The blocking wait runs on a pool thread, so the awaiting context isn't
                    // blocked while the block change is handled.
                    await Task.Run(() => this.testLoaded.WaitOne());

                    // The serial is applied after the block loads so that validation runs against
                    // the new child test.
                    this.SerialNumber = message.Test.DUTSerialNumber;

                    // Only the first pushed block's values are used. Fields with no matching name
                    // keep their current values, and extra pushed names are ignored.
                    if (message.Test.TestBlocks.First().CustomFieldValues != null)
                    {
                        this.CustomFields.ForEach(customField =>
                        {
                            if (message.Test.TestBlocks.First().CustomFieldValues.TryGetValue(customField.Name, out string value))
                            {
                                customField.Value = value;
                            }
                        });
                    }

                    // Measurement loads switch the display to its measurement state. Polarity
                    // loads are left unchanged.
                    if (this.Test == this.runMeasurementTestViewModel)
                    {
                        this.runMeasurementTestViewModel.TestDisplayState = ETestDisplayState.Measurement;
                    }

                    this.internalTest.SetLoadExistingResults(message.Test.LoadExistingResults);

                    // When existing results are to be loaded, the test starts at once through the
                    // start command. Otherwise the operator starts it.
                    if (message.Test.LoadExistingResults is true)
                    {
                        await this.startCommand.ExecuteAsync(null);
                    }

                    return EExternalTestMessageResponse.TestLoaded;
                }

                // Each failed validation result sets an untranslated log text, a translated
                // notification text and a matching response code. The three are then logged,
                // notified and returned below.
                switch (externalTestValidationResult.ValidationResult)
                {
                    case EValidationResult.CouldNotFindTestPlan:
                        untranslatedMessage = "Could not load pushed test. An external source pushed a test plan but XNS does not contain the test plan.";
                        errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan but XNS does not contain the test plan.");
                        validationFailureResponse = EExternalTestMessageResponse.CouldNotFindTestPlan;
                        break;
                    case EValidationResult.CouldNotFindTestBlock:
                        untranslatedMessage = "Could not load pushed test. An external source pushed a test but the pushed test plan does not contain the pushed test.";
                        errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test but the pushed test plan does not contain the pushed test.");
                        validationFailureResponse = EExternalTestMessageResponse.CouldNotFindTestBlock;
                        break;
                    case EValidationResult.InvalidTestPlan:
                        untranslatedMessage = "Could not load pushed test. An external source pushed a test plan but the test plan is invalid.";
                        errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan but the test plan is invalid.");
                        validationFailureResponse = EExternalTestMessageResponse.InvalidTestPlan;
                        break;
                    case EValidationResult.HardwareCannotRunTestBlock:
                        untranslatedMessage = "Could not load pushed test. An external source pushed a test plan but the test plan cannot be run by the current hardware.";
                        errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed test. An external source pushed a test plan but the test plan cannot be run by the current hardware.");
                        validationFailureResponse = EExternalTestMessageResponse.HardwareCannotRunTestBlock;
                        break;
                    default:
                        break;
                }

                this.logger.LogError(untranslatedMessage);
                this.loggingService.Log(ELogLevel.Error, errorMessage);
                await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                return validationFailureResponse;
            });
        }

        /// <summary>
        /// Handles the External Fields Message.
        /// </summary>
        /// <param name="message">The message containing the fields to load.</param>
        private async Task<bool> HandleExternalFieldsMessage(ExternalFieldsMessage message)
        {
            // Starts as accepted and is set to false only by the running-block branch inside the
            // lambda. It is returned after RunAsync completes.
            bool accepted = true;
            await this.synchronizationService.RunAsync(async () =>
            {
                // Fields are refused while a block is running. This is checked when the work runs
                // on the synchronization service, not when the message arrives.
                if (this.IsRunningTestBlock)
                {
                    string errorMessage = this.catalogProvider.CurrentCatalog.GetString("Could not load pushed fields. An external source pushed test values but another test is currently in progress.");
                    this.logger.LogError("Could not load pushed fields. An external source pushed test values but another test is currently in progress.");
                    this.loggingService.Log(ELogLevel.Error, errorMessage);
                    accepted = false;
                    await this.notificationService.NotifyAsync(ENotificationLevel.Error, "Cable Assembly", errorMessage);
                }
                else
                {
                    // The serial goes through its setter, so it is validated as if the operator
                    // had typed it.
                    this.SerialNumber = message.Fields.DUTSerialNumber;

                    if (message.Fields.CustomFieldValues != null)
                    {
                        this.CustomFields.ForEach(customField =>
                        {
                            if (message.Fields.CustomFieldValues.TryGetValue(customField.Name, out string value))
                            {
                                customField.Value = value;
                            }
                        });
                    }
                }
            });

            // The value set inside the synchronized work is visible here because RunAsync is
            // awaited first.
            return accepted;
        }

        /// <summary>
        /// Handles the Test Action Performed Message.
        /// </summary>
        /// <param name="message">The message containing the recently performed action.</param>
        private async void HandleTestActionPerformedMessage(TestActionPerformedMessage message)
        {
            string untranslatedWarning = "Test measures polarity with IL/RL and has Retry Failed Channels Only enabled. To properly remeasure polarity, passed fibers will be remeasured.";
            string translatedWarning = this.catalogProvider.CurrentCatalog.GetString("Test measures polarity with IL/RL and has Retry Failed Channels Only enabled. To properly remeasure polarity, passed fibers will be remeasured.");

            // The warning appears only when a retry-failed action hits a composite block that
            // measures polarity with IL/RL and whose first procedure has retry-failed-channels on.
            // It is only a warning, and the action itself still goes ahead.
            if (message.Action.Action == ETestBlockAction.RetryFailed && this.internalTest.TestBlock is CompositeTestBlock &&
                this.internalTest.TestBlock.TestPlanPolarityWithILRL && this.internalTest.TestBlock.Specification.Procedures[0].RetryFailedChannels)
            {
                // Show a warning notification
                this.logger.LogWarning(untranslatedWarning);
                this.loggingService.Log(ELogLevel.Warning, translatedWarning);
                await this.notificationService.NotifyAsync(ENotificationLevel.Warning, "Cable Assembly", translatedWarning);
            }
        }

        /// <summary>
        /// Handles the Save Partial Results Status Message.
        /// </summary>
        /// <param name="message">The message containing the test status.</param>
        private async void HandleSavePartialResultsStatusMessage(SavePartialResultsStatusMessage message)
        {
            // Outside an operator abort, partial results are saved without asking.
            if (!this.emergencyAbort)
            {
                this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.SavePartialResults));
            }
            else
            {
                // After an operator abort, the user picks between the offered actions using the
                // same index mapping as the other dialogs.
                List<string> actions = message.Status.AvailableActions.Select(action => this.testBlockActionToStringConverter.Convert(action)).ToList();

                int selectedIndex = await this.dialogService.ShowMessageAsync(
                    message.Status.Message,
                    actions);

                // Only save and abort are passed to the test. Any other offered action is logged
                // and nothing is sent.
                switch (message.Status.AvailableActions[selectedIndex])
                {
                    case ETestBlockAction.SavePartialResults:
                        this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.SavePartialResults));
                        break;
                    case ETestBlockAction.Abort:
                        this.internalTest.PerformAction(new TestBlockAction(ETestBlockAction.Abort));
                        break;
                    default:
                        this.logger.LogError("Unexpected action {Action} in SavePartialResultsStatusMessage", message.Status.AvailableActions[selectedIndex]);
                        break;
                }
            }
        }

        #endregion
    }
}
