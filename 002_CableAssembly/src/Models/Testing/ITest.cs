using System.Collections.Generic;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.Models.Testing
{
    /// <summary>
    /// The current test: its test plan, test block and devices, the change transaction that stages a
    /// new test plan and test block, and the start of measurements and actions on the runner.
    /// </summary>
    internal interface ITest
    {
        /// <summary>
        /// Gets the current test plan.
        /// </summary>
        TestPlan TestPlan { get; }

        /// <summary>
        /// Gets the current test block.
        /// </summary>
        TestBlock TestBlock { get; }

        /// <summary>
        /// Gets the device that runs the test.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// Gets the second device of a test that needs two devices; null otherwise.
        /// </summary>
        IDevice SecondDevice { get; }

        /// <summary>
        /// Gets a value indicating whether the test devices support real time measurements.
        /// </summary>
        bool DeviceSupportsRealTime { get; }

        /// <summary>
        /// Gets the serial number of the DUT being tested.
        /// </summary>
        string DUTSerialNumber { get; }

        /// <summary>
        /// Gets a value indicating whether a change transaction is in progress.
        /// </summary>
        bool ChangeTransactionInProgress { get; }

        /// <summary>
        /// Stages a test plan in the current change transaction.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        void SetTestPlanForChangeTransaction(TestPlan testPlan);

        /// <summary>
        /// Stages a test block in the current change transaction.
        /// </summary>
        /// <param name="testBlock">The test block.</param>
        void SetTestBlockForChangeTransaction(TestBlock testBlock);

        /// <summary>
        /// Sets the test plan and test block directly, outside a change transaction.
        /// </summary>
        /// <param name="testPlan">The test plan.</param>
        /// <param name="testBlock">The test block.</param>
        void SetTestPlanAndTestBlock(TestPlan testPlan, TestBlock testBlock);

        /// <summary>
        /// Sets the test devices; they must be able to run the current test block.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="secondDevice">The second device, or null.</param>
        void SetDevices(IDevice device, IDevice secondDevice);

        /// <summary>
        /// Clears the test devices.
        /// </summary>
        void ClearDevices();

        /// <summary>
        /// Sets whether existing results of the DUT are loaded: true to load them, false not to, null when unknown.
        /// </summary>
        /// <param name="loadExistingResults">Whether existing results are loaded.</param>
        void SetLoadExistingResults(bool? loadExistingResults);

        /// <summary>
        /// Starts a measurement or a reference of the current test block.
        /// </summary>
        /// <param name="measurementMode">The measurement mode.</param>
        /// <param name="dutSerialNumber">The serial number of the DUT.</param>
        /// <param name="customFields">The custom field values.</param>
        void Start(EMeasurementMode measurementMode, string dutSerialNumber, IEnumerable<CustomFieldValue> customFields);

        /// <summary>
        /// Starts a real time measurement of the current test block.
        /// </summary>
        void StartRealTime();

        /// <summary>
        /// Performs an action on the runner of the current test.
        /// </summary>
        /// <param name="action">The action.</param>
        void PerformAction(ITestBlockAction action);

        /// <summary>
        /// Starts a change transaction.
        /// </summary>
        void StartChanges();

        /// <summary>
        /// Applies the staged test plan and test block and ends the change transaction.
        /// </summary>
        void CommitChanges();

        /// <summary>
        /// Ends the change transaction without applying it and notifies that the changes were cancelled.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// Ends the change transaction without applying it and without notification.
        /// </summary>
        void DiscardChangeTransaction();

        /// <summary>
        /// Clears the test plan and test block.
        /// </summary>
        void ClearTest();
    }
}
