/*
 * Keeps the currently selected test plan, test block and one or two devices for a cable-assembly
 * test, starts runs through the runner that the store returns for the block, and turns progress
 * callbacks into messenger messages. Plan and block are set either directly with
 * SetTestPlanAndTestBlock or staged in a change transaction: StartChanges, the two
 * SetXForChangeTransaction methods, then CommitChanges, CancelChanges or DiscardChangeTransaction.
 * Both paths end in the same internal setters, which send changed messages, drop devices that
 * cannot run the new block and reset the load-existing-results choice. Start and StartRealTime
 * pick a runner overload by pattern-matching the device type and then the runner type. The
 * instance passes itself as every progress sink, so the Report overloads receive the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners;
using Cybevel.TestPlanAutomation.Runners.Trace;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using CableAssembly.Messages;

namespace CableAssembly.Models.Testing
{
    /// <summary>
    /// Represents a test.
    /// </summary>
    internal partial class Test : ITest, IProgress<Cybevel.TestPlanAutomation.TestPlans.Status.ITestBlockStatus>, IProgress<IReadingResult>, IProgress<IPolarityResult>
    {
        // IMessenger
        /// <summary>
        /// Messenger used to opperate messaging system.
        /// </summary>
        private readonly IMessenger messenger;

        // RunnerStore
        /// <summary>
        /// Backing store of test block runners.
        /// </summary>
        private readonly RunnerStore runnerStore;

        // ITestBlockRunnerActions
        /// <summary>
        /// Test block runner of the current test.
        /// </summary>
        private ITestBlockRunnerActions runnerActions;


        /// <summary>
        /// Takes the localized, user-facing messages built from the current catalog, while logger
        /// below gets untranslated diagnostic text that also carries names, serial numbers and
        /// UUIDs.
        /// </summary>
        private readonly ILoggingService loggingService;
        private readonly ILogger<Test> logger;
        /// <summary>
        /// Decides whether an ordered pair of devices can run a block; used both when devices are
        /// chosen and when the block changes under already chosen devices.
        /// </summary>
        private readonly IHardwareResolver hardwareResolver;
        /// <summary>
        /// CurrentCatalog is read at each message or exception, so every text uses whatever catalog
        /// is current at that moment.
        /// </summary>
        private readonly ICatalogProvider catalogProvider;

        /// <summary>
        /// Indicates the test is currently running reference.
        /// </summary>
        private bool runningReference;

        /// <summary>
        /// Test plan set for current change transaction.
        /// </summary>
        private TestPlan changeTransactionTestPlan;

        /// <summary>
        /// Test block set for current change transaction.
        /// </summary>
        private TestBlock changeTransactionTestBlock;

        /// <summary>
        /// Indicates the test should/should not load existing results for given DUT. True to load results, false to not load results, null to unknown.
        /// </summary>
        private bool? loadExistingResults;

        /// <summary>
        /// Tracker of the test reference.
        /// </summary>
        private readonly ReferenceTracker referenceTracker;

        /// <summary>
        /// Initializes a new instance of the <see cref="Test"/> class.
        /// </summary>
        /// <param name="runnerStore">Backing store of test block runners.</param>
        public Test(RunnerStore runnerStore, IHardwareResolver hardwareResolver, ReferenceTracker referenceTracker,
                    ICatalogProvider catalogProvider, IMessenger messenger, ILoggingService loggingService, ILogger<Test> logger)
        {
            this.messenger = messenger;
            this.runnerStore = runnerStore;
            this.hardwareResolver = hardwareResolver;
            this.referenceTracker = referenceTracker;
            this.loggingService = loggingService;
            this.logger = logger;
            this.catalogProvider = catalogProvider;

            // Starts with nothing staged and the load-existing-results choice unknown (null);
            // ChangeTransactionInProgress keeps its default of false.
            this.runningReference = false;
            this.loadExistingResults = null;
            this.ClearChangeTransaction();
        }

        /// <inheritdoc/>
        public TestPlan TestPlan { get; private set; }

        /// <inheritdoc/>
        public TestBlock TestBlock { get; private set; }

        /// <inheritdoc/>
        public IDevice Device { get; private set; }

        /// <inheritdoc/>
        public IDevice SecondDevice { get; private set; }

        /// <inheritdoc/>
        public bool DeviceSupportsRealTime { get; private set; }

        /// <inheritdoc/>
        public string DUTSerialNumber { get; private set; }

        /// <inheritdoc/>
        public bool ChangeTransactionInProgress { get; private set; }

        /// <inheritdoc/>
        public void SetTestPlanForChangeTransaction(TestPlan testPlan)
        {
            this.logger.LogInformation("Setting change transaction test plan.");
            // The transaction check comes before validation, and the staged plan is stored only
            // after both pass, so a refused plan leaves the previous staged value in place.
            this.ThrowExceptionIfChangeTransactionNotInProgress();
            this.ThrowExceptionIfTestPlanCannotBeRun(testPlan);

            this.changeTransactionTestPlan = testPlan;
            this.logger.LogInformation("Change transaction test plan set to {testPlan}. Test Plan UUID: {UUID}", this.changeTransactionTestPlan.Name, this.changeTransactionTestPlan.UUID);
            // Only announces the pending plan; TestPlanChangedMessage and the real TestPlan change
            // wait for CommitChanges.
            this.messenger.Send(new TestPlanChangingMessage(this.changeTransactionTestPlan));
        }

        /// <inheritdoc/>
        public void SetTestBlockForChangeTransaction(TestBlock testBlock)
        {
            this.logger.LogInformation("Setting change transaction test block.");
            this.ThrowExceptionIfChangeTransactionNotInProgress();
            // Refuses any block whose type is not IL/RL, polarity or both, with an
            // ArgumentException, before it is staged.
            this.ThrowExceptionIfTestBlockCannotBeRun(testBlock);

            this.changeTransactionTestBlock = testBlock;
            this.logger.LogInformation("Change transaction test block set to {testBlock}. Test Block UUID: {UUID}", this.changeTransactionTestBlock.Name, this.changeTransactionTestBlock.UUID);
            this.messenger.Send(new TestBlockChangingMessage(this.changeTransactionTestBlock));
        }

        /// <inheritdoc/>
        public void SetTestPlanAndTestBlock(TestPlan testPlan, TestBlock testBlock)
        {
            // Computed before InternalSetTestPlan replaces TestPlan; afterwards the comparison
            // would be against the new plan itself and always give false.
            bool testPlanChanged = this.DetermineIfTestPlanChanged(testPlan);
            // Direct setting is refused while a transaction is open, so the staged values cannot
            // be bypassed and then overwritten on commit.
            this.ThrowExceptionIfChangeTransactionInProgress();
            this.ThrowExceptionIfTestPlanCannotBeRun(testPlan);
            this.ThrowExceptionIfTestBlockCannotBeRun(testBlock);

            // The plan is applied before the block, so TestPlanChangedMessage always precedes the
            // TestBlockChangedMessage that carries the changed flag.
            this.InternalSetTestPlan(testPlan);
            this.InternalSetTestBlock(testBlock, testPlanChanged);
        }

        /// <summary>
        /// Internal set of the test plan.
        /// </summary>
        /// <param name="testPlan">New test plan.</param>
        private void InternalSetTestPlan(TestPlan testPlan)
        {
            this.logger.LogInformation("Setting test plan.");
            this.TestPlan = testPlan;
            this.logger.LogInformation("Test plan set to {testPlan}. Test Plan UUID: {UUID}", this.TestPlan.Name, this.TestPlan.UUID);
            this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Test plan set to {0}.", this.TestPlan.Name));
            this.messenger.Send(new TestPlanChangedMessage(this.TestPlan));
        }

        /// <summary>
        /// Internal set of the test block.
        /// </summary>
        /// <param name="testBlock">New test block.</param>
        /// <param name="testPlanChanged">Indicates the test plan changed.</param>
        private void InternalSetTestBlock(TestBlock testBlock, bool testPlanChanged)
        {
            this.logger.LogInformation("Setting test block.");
            // The reference tracker is handed the incoming block before TestBlock is replaced.
            this.referenceTracker.ClearTrackedReferenceIfReferencesNotCompatible(testBlock);
            this.TestBlock = testBlock;

            // Devices survive block changes; when some are set, the pair is rechecked in order
            // (Device, then SecondDevice, which may be null) against the new block and cleared if
            // refused.
            if (this.Device != null)
            {
                // Devices have already been set which indicates a test was started at least one time then cleared
                // If hardware is not valid for the new test block clear it
                if (!this.hardwareResolver.CanOrderedSetOfDevicesRunTestBlock(new List<IDevice> { this.Device, this.SecondDevice }, this.TestBlock))
                {
                    this.ClearDevices();
                }
            }

            // A choice made for the previous block is not carried over; SetLoadExistingResults
            // must be called again after each block change.
            this.ClearLoadExistingResults();
            this.logger.LogInformation("Test block set to {testBlock}. Test Block UUID: {UUID}", this.TestBlock.Name, this.TestBlock.UUID);
            this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Test block set to {0}.", this.TestBlock.Name));
            // The flag lets receivers tell a block switch inside the same plan from one that
            // arrives with a different plan.
            this.messenger.Send(new TestBlockChangedMessage(this.TestBlock, testPlanChanged));
        }

        /// <inheritdoc/>
        public void SetDevices(IDevice device, IDevice secondDevice)
        {
            // Validates against the current TestBlock before anything is assigned, so on failure
            // the previous devices stay in place; order counts, because the list is checked as
            // Device first and SecondDevice second.
            if (!this.hardwareResolver.CanOrderedSetOfDevicesRunTestBlock(new List<IDevice> { device, secondDevice }, this.TestBlock))
            {
                // The wording depends on whether a second device was given; the log entry adds
                // serial numbers while the thrown message shows names only.
                if (secondDevice != null)
                {
                    this.logger.LogError("The specified {device} and {secondDevice} cannot run the current test block.", device.Name + "-" + device.SerialNumber, secondDevice.Name + "-" + secondDevice.SerialNumber);
                    throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("The specified {0} and {1} cannot run the current test block.", device.Name, secondDevice.Name));
                }

                this.logger.LogError("The specified {device} cannot run the current test block.", device.Name + "-" + device.SerialNumber);
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("The specified {0} cannot run the current test block.", device.Name));
            }

            this.Device = device;
            this.SecondDevice = secondDevice;

            if (secondDevice != null)
            {
                this.logger.LogInformation("Test devices set to {device} and {secondDevice}.", this.Device.Name + "-" + this.Device.SerialNumber, this.SecondDevice.Name + "-" + this.SecondDevice.SerialNumber);
                this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Test devices set to {0} and {1}.", this.Device.Name, this.SecondDevice.Name));
            }
            else
            {
                this.logger.LogInformation("Test device set to {device}.", this.Device.Name + "-" + this.Device.SerialNumber);
                this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Test device set to {0}.", this.Device.Name));
            }

            // An RLM in either position enables real time; for example Device an IPTM and
            // SecondDevice an IRLM gives true.
            if (this.Device is IRLM || this.SecondDevice is IRLM)
            {
                this.DeviceSupportsRealTime = true;
            }
            else
            {
                this.DeviceSupportsRealTime = false;
            }
        }

        /// <summary>
        /// Clears the test devices.
        /// </summary>
        public void ClearDevices()
        {
            // Also called by InternalSetTestBlock when the current pair cannot run a newly set
            // block.
            this.Device = null;
            this.SecondDevice = null;
            this.DeviceSupportsRealTime = false;
        }

        /// <inheritdoc/>
        public void SetLoadExistingResults(bool? loadExistingResults)
        {
            // Stores the tri-state value as given; it is reset to null by every block change and
            // by ClearTest.
            this.loadExistingResults = loadExistingResults;
        }

        /// <inheritdoc/>
        public void Start(EMeasurementMode measurementMode, string dutSerialNumber, IEnumerable<CustomFieldValue> customFields)
        {
            // The runner is fetched again at each start and kept, so PerformAction always targets
            // the runner of the latest start.
            this.runnerActions = this.runnerStore.GetRunner(this.TestBlock);

            // Measurement dispatch tests Device as IRDSP, then IRLM, then IPTM; the first match
            // wins, so a device implementing several of these takes the IRDSP branch. If none
            // matches, nothing runs and DUTSerialNumber keeps its old value.
            if (measurementMode == EMeasurementMode.Measurement)
            {
                this.logger.LogInformation("Starting measurement...");
                this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Starting measurement..."));

                // For a polarity device the runner type picks the overload; the final cast throws
                // InvalidCastException if the runner is none of the four expected types.
                if (this.Device is IRDSP polarityDevice)
                {
                    this.DUTSerialNumber = dutSerialNumber;

                    if (this.runnerActions is PTMTestBlockRunnerWithTracingSupport PTMRunner)
                    {
                        // The same instance is passed as every progress sink; the RDSP and
                        // combined runners take three sinks, the others two. The return values of
                        // the RunTestBlockAsync calls are discarded.
                        PTMRunner.RunTestBlockAsync(polarityDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this);
                    }
                    else if (this.runnerActions is RLMTestBlockRunnerWithTracingSupport RLMRunner)
                    {
                        RLMRunner.RunTestBlockAsync(polarityDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this);
                    }
                    else if (this.runnerActions is RDSPTestBlockRunnerWithTracingSupport RDSPRunner)
                    {
                        RDSPRunner.RunTestBlockAsync(polarityDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this, this);
                    }
                    else
                    {
                        ((RLMAndPTMTestBlockRunnerWithTracingSupport)this.runnerActions).RunTestBlockAsync(polarityDevice, polarityDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this, this);
                    }
                }
                else if (this.Device is IRLM returnLossDevice)
                {
                    // DUTSerialNumber is recorded only inside a branch that actually starts a run.
                    this.DUTSerialNumber = dutSerialNumber;

                    if (this.runnerActions is RLMTestBlockRunnerWithTracingSupport RLMRunner)
                    {
                        RLMRunner.RunTestBlockAsync(returnLossDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this);
                    }
                    else if (this.runnerActions is RDSPTestBlockRunnerWithTracingSupport RDSPRunner)
                    {
                        // An RDSP runner needs an IRDSP, so the return-loss device is cast and
                        // throws InvalidCastException if it is not one.
                        RDSPRunner.RunTestBlockAsync((IRDSP)returnLossDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this, this);
                    }
                    else
                    {
                        ((RLMAndPTMTestBlockRunnerWithTracingSupport)this.runnerActions).RunTestBlockAsync(returnLossDevice, (IPTM)this.SecondDevice, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this, this);
                    }
                }
                else if (this.Device is IPTM ptm)
                {
                    // For the combined runner the RLM argument always comes first, so here
                    // SecondDevice is cast to IRLM and placed ahead of the PTM held in Device.
                    this.DUTSerialNumber = dutSerialNumber;

                    if (this.runnerActions is PTMTestBlockRunnerWithTracingSupport PTMRunner)
                    {
                        PTMRunner.RunTestBlockAsync(ptm, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this);
                    }
                    else
                    {
                        ((RLMAndPTMTestBlockRunnerWithTracingSupport)this.runnerActions).RunTestBlockAsync((IRLM)this.SecondDevice, ptm, dutSerialNumber, this.TestPlan, this.TestBlock, customFields, this, this, this);
                    }
                }
            }
            else if (measurementMode == EMeasurementMode.Reference)
            {
                this.logger.LogInformation("Starting reference...");
                this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Starting reference..."));
                // Marks that a reference run has been started.
                this.runningReference = true;

                // Prefers Device when it is an RLM, otherwise casts SecondDevice, which throws
                // InvalidCastException for a non-RLM device and yields null when SecondDevice is
                // null.
                IRLM rlm = (this.Device as IRLM) ?? (IRLM)this.SecondDevice;
                // Reference runs are not tied to a DUT, so the serial number is cleared.
                this.DUTSerialNumber = string.Empty;

                // Runners with IRLM reference support are tried first; any other runner is cast to
                // the IRDSP form, together with the device.
                if (this.runnerActions is ITestBlockRunnerWithReferenceSupport<IRLM, IReadingResult> runner)
                {
                    runner.ReferenceTestBlockAsync(rlm, this.TestPlan, this.TestBlock, customFields, this, this);
                }
                else
                {
                    ((ITestBlockRunnerWithReferenceSupport<IRDSP, IReadingResult>)this.runnerActions).ReferenceTestBlockAsync((IRDSP)rlm, this.TestPlan, this.TestBlock, customFields, this, this);
                }
            }
        }

        /// <inheritdoc/>
        public void StartRealTime()
        {
            // Cleared before the device check, so it is empty even when no real-time run starts.
            this.DUTSerialNumber = string.Empty;
            IRLM rlm;

            // Like DeviceSupportsRealTime, an RLM in either position is used, with Device taking
            // precedence over SecondDevice.
            if (((this.Device as IRLM) ?? (this.SecondDevice as IRLM)) is IRLM device)
            {
                // The runner is fetched only when an RLM was found; in the other cases
                // runnerActions keeps the runner of the previous start.
                this.runnerActions = this.runnerStore.GetRunner(this.TestBlock);
                rlm = device;

                if (this.runnerActions is ITestBlockRunnerWithRealTimeSupport<IRLM, IReadingResult> RLMRunner)
                {
                    RLMRunner.RunCableRealTimeAsync(rlm, this.TestPlan, this.TestBlock, 0, this, this, "");
                }
                else
                {
                    ((ITestBlockRunnerWithRealTimeSupport<IRDSP, IReadingResult>)this.runnerActions).RunCableRealTimeAsync((IRDSP)rlm, this.TestPlan, this.TestBlock, 0, this, this, "");
                }
            }
            else if(this.Device is IPTM)
            {
                // Only a PTM in Device is reported as unsupported; if neither position holds an
                // RLM and Device is not a PTM, for example when no devices are set, the method
                // returns without doing anything.
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("PTM does not support real time measurements."));
            }
        }

        /// <inheritdoc/>
        public void PerformAction(ITestBlockAction action)
        {
            // Requires an earlier Start or StartRealTime, which set runnerActions; the message
            // goes out only after ExecuteAction returns without throwing.
            this.runnerActions.ExecuteAction(action);
            this.messenger.Send(new TestActionPerformedMessage(action));
        }

        /// <inheritdoc/>
        public void Report(IReadingResult value)
        {
            // Compares exact runtime types rather than using is, so a subclass of either result
            // type falls through to NotImplementedException.
            if (value.GetType() == typeof(RealTimeReadingResult))
            {
                this.messenger.Send(new NewRealTimeResultMessage((RealTimeReadingResult)value));
            }
            else if (value.GetType() == typeof(TestReadingResult))
            {
                this.messenger.Send(new NewTestResultMessage((TestReadingResult)value));
            }
            else
            {
                throw new NotImplementedException(catalogProvider.CurrentCatalog.GetString("Support for given result has not been implemented."));
            }
        }

        /// <inheritdoc/>
        public void Report(IPolarityResult value)
        {
            // Polarity results need no type split and are forwarded unchanged.
            this.messenger.Send(new NewPolarityResultMessage(value));
        }

        /// <inheritdoc/>
        public void StartChanges()
        {
            this.logger.LogInformation("Starting test change transaction.");
            // Neither checks for an open transaction nor clears staged values; values staged
            // earlier in a still-open transaction remain.
            this.ChangeTransactionInProgress = true;
        }

        /// <inheritdoc/>
        public void CommitChanges()
        {
            // Stays false when only a block was staged, so the block message then reports the plan
            // as unchanged.
            bool testPlanChanged = false;

            this.logger.LogInformation("Committing test change transaction.");
            this.ThrowExceptionIfChangeTransactionNotInProgress();
            // The block is mandatory for a commit while the plan is optional; this check throws
            // before any state changes.
            if (this.changeTransactionTestBlock == null)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("Cannot commit test change transaction. Test block has not been set. Test block must be set during change transactions."));
            }

            // The transaction ends before the staged values are applied through the same setters
            // as a direct set; the staged fields are cleared only after that.
            this.ChangeTransactionInProgress = false;
            if (this.changeTransactionTestPlan != null) // Can be null, test plan only changed if new one was set in this module during change transaction
            {
                // Compared before InternalSetTestPlan overwrites TestPlan, for the same reason as
                // in SetTestPlanAndTestBlock.
                testPlanChanged = this.DetermineIfTestPlanChanged(this.changeTransactionTestPlan);
                this.InternalSetTestPlan(this.changeTransactionTestPlan);
            }

            this.InternalSetTestBlock(this.changeTransactionTestBlock, testPlanChanged);
            this.logger.LogInformation("Test changes committed.");
            this.ClearChangeTransaction();
        }

        /// <inheritdoc/>
        public void CancelChanges()
        {
            this.logger.LogInformation("Canceling test change transaction.");
            // Throws InvalidOperationException when no transaction is open, and the cancelled
            // message is then not sent; DiscardChangeTransaction ends the transaction the same way
            // but sends nothing.
            this.EndChangeTransaction();
            this.messenger.Send(new TestChangesCancelledMessage());
        }

        /// <inheritdoc/>
        public void DiscardChangeTransaction()
        {
            this.logger.LogInformation("Discarding test change transaction.");
            this.EndChangeTransaction();
        }

        /// <inheritdoc/>
        public void ClearTest()
        {
            // An open transaction is cancelled first, which also sends
            // TestChangesCancelledMessage.
            if (this.ChangeTransactionInProgress)
            {
                this.CancelChanges();
            }

            // The block is cleared and announced before the plan, with the changed flag set to
            // true.
            this.TestBlock = null;
            this.logger.LogInformation("Cleared test block.");
            this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Cleared test block."));

            // Notify other modules cleared, and that new tests will be required to run
            this.messenger.Send(new TestBlockChangedMessage(null, true));

            // Announced with a null plan so receivers see that no plan is selected.
            this.TestPlan = null;
            this.logger.LogInformation("Cleared test plan.");
            this.loggingService.Log(ELogLevel.Information, catalogProvider.CurrentCatalog.GetString("Cleared test plan."));
            this.messenger.Send(new TestPlanChangedMessage(null));

            // NOTE: Devices are not cleared here
            this.ClearLoadExistingResults();
        }

        /// <summary>
        /// Ends the test change transaction.
        /// </summary>
        private void EndChangeTransaction()
        {
            // The check comes first, so with no open transaction the staged values and the flag
            // are left untouched.
            this.ThrowExceptionIfChangeTransactionNotInProgress();
            this.ClearChangeTransaction();
            this.ChangeTransactionInProgress = false;
        }

        /// <summary>
        /// Clears all test change transaction content.
        /// </summary>
        private void ClearChangeTransaction()
        {
            this.changeTransactionTestPlan = null;
            this.changeTransactionTestBlock = null;
        }

        /// <summary>
        /// CLears the load existing results.
        /// </summary>
        private void ClearLoadExistingResults()
        {
            this.loadExistingResults = null;
        }

        /// <summary>
        /// Determines if the new test plan is different than the old test plan.
        /// </summary>
        /// <param name="newTestPlan">New test plan.</param>
        /// <returns>True if the test plan is different, otherwise false.</returns>
        private bool DetermineIfTestPlanChanged(TestPlan newTestPlan)
        {
            // Compared by UUID, so a different object with the same UUID counts as unchanged; when
            // no plan is set yet, any new plan counts as changed.
            return this.TestPlan == null || this.TestPlan.UUID != newTestPlan.UUID;
        }

        /// <summary>
        /// Throws an exception if the test plan cannot be edited (run).
        /// </summary>
        /// <param name="testPlan">Test plan to check.</param>
        /// <exception cref="ArgumentException"/>
        private void ThrowExceptionIfTestPlanCannotBeRun(TestPlan testPlan)
        {
            // A plan is accepted if at least one of its blocks is IL/RL, polarity or both. Other blocks
            // may still be present, and a plan with no blocks is refused.
            if (!testPlan.TestBlocks.Any(testBlock => testBlock.Type == ETestBlockType.ILRL || testBlock.Type == ETestBlockType.PolarityAndILRL || testBlock.Type == ETestBlockType.Polarity))
            {
                this.logger.LogError("Test plan {testPlan} cannot be run by cable assembly. Test plan does not contain any RLM or PTM test blocks. Test Plan UUID: {UUID}", testPlan.Name, testPlan.UUID);
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("Test plan cannot be run by cable assembly. Test plan does not contain any RLM or PTM test blocks."));
            }
        }

        /// <summary>
        /// Throw an exception if the test block cannot be ran by cable assembly.
        /// </summary>
        /// <param name="testBlock">Test block to check.</param>
        /// <exception cref="ArgumentException"/>
        private void ThrowExceptionIfTestBlockCannotBeRun(TestBlock testBlock)
        {
            // Unlike the plan check, which needs one suitable block anywhere in the plan, this
            // needs the block itself to be IL/RL, polarity or both.
            if (testBlock.Type != ETestBlockType.ILRL && testBlock.Type != ETestBlockType.PolarityAndILRL && testBlock.Type != ETestBlockType.Polarity)
            {
                this.logger.LogError("Test block {testBlock} cannot be run by cable assembly. Test block is not an RLM or PTM test block. Test Block UUID: {UUID}", testBlock.Name, testBlock.UUID);
                throw new ArgumentException(catalogProvider.CurrentCatalog.GetString("Test block cannot be run by cable assembly. Test block is not an RLM or PTM test block."));
            }
        }

        /// <summary>
        /// Throws an exception if change transaction is not in progress.
        /// </summary>
        /// <exception cref="InvalidOperationException"/>
        private void ThrowExceptionIfChangeTransactionNotInProgress()
        {
            // Guards the staging setters, CommitChanges and EndChangeTransaction.
            if (!this.ChangeTransactionInProgress)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("There is no test change transaction in progress."));
            }
        }

        /// <summary>
        /// Throws an exception if a change transaction is already in progress.
        /// </summary>
        /// <exception cref="InvalidOperationException"/>
        private void ThrowExceptionIfChangeTransactionInProgress()
        {
            // Guards only SetTestPlanAndTestBlock.
            if (this.ChangeTransactionInProgress)
            {
                throw new InvalidOperationException(catalogProvider.CurrentCatalog.GetString("A test change transaction is already in progress."));
            }
        }
    }
}
