using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Data.SqlClient;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Represents the core of the test block runners.
    /// </summary>
    internal interface IRunnerCore
    {
        #region Properties

        /// <summary>
        /// Gets the catalog provider.
        /// </summary>
        public ICatalogProvider CatalogProvider { get; }

        /// <summary>
        /// Gets the internal cancellation token.
        /// </summary>
        public CancellationToken InternalCancellationToken { get; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public EStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the available actions
        /// </summary>
        public IReadOnlyList<ETestBlockAction> AvailableActions { get; set; }

        /// <summary>
        /// List of supported test block actions.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> SupportedActions { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Executes the test block action.
        /// </summary>
        /// <param name="supportedActions">Supported test block actions for this runner.</param>
        /// <param name="testBlockAction">Test block action instruction to execute.</param>
        /// <exception cref="Legacy.ArgumentNullException">Thrown when the testBlockActions dictionary is null.</exception>
        public void ExecuteAction(IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction testBlockAction);

        /// <summary>
        /// Reset the action buffer.
        /// </summary>
        public void Reset();

        /// <summary>
        /// Reports an error and gets a test block action.
        /// </summary>
        /// <param name="status">Error status.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <returns>Test block action.</returns>
        public Task<TestPlans.TestBlockActions.ITestBlockAction> ReportErrorAndGetAction(ErrorStatus status, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Reports an error and gets a test block action.
        /// </summary>
        /// <param name="error">Error description.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <returns>Test block action.</returns>
        public Task<TestPlans.TestBlockActions.ITestBlockAction> ReportErrorAndGetAction(string error, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Reports an error and gets a test block action.
        /// </summary>
        /// <param name="error">Error instance.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <returns>Test block action.</returns>
        public Task<TestPlans.TestBlockActions.ITestBlockAction> ReportErrorAndGetAction(Exception error, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Reports a status and gets a test block action.
        /// </summary>
        /// <param name="status">Status.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <returns>Test block action.</returns>
        public Task<TestPlans.TestBlockActions.ITestBlockAction> ReportStatusAndGetAction(ITestBlockStatus status, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Runs the asynchronous operation and handles errors.
        /// </summary>
        /// <param name="operation">Operation to wrap.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        public Task RunOperationAndHandleErrorsAsync(Action operation, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Runs the asynchronous operation and handles errors.
        /// </summary>
        /// <param name="operation">Operation to wrap.</param>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        public Task RunOperationAndHandleErrorsAsync(Func<Task> operation, IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Runs the asynchronous operation with suspended cancellation.
        /// </summary>
        /// <param name="operation">Operation to wrap.</param>
        public Task RunOperationWithSuspendedCancellationAsync(Func<Task> operation);

        /// <summary>
        /// Reports the status.
        /// </summary>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        /// <param name="status">Status.</param>
        public void ReportStatus(IProgress<ITestBlockStatus> testBlockStatusProgress, ITestBlockStatus status);

        /// <summary>
        /// Reports the running status.
        /// </summary>
        /// <param name="testBlockStatusProgress">The status progress object.</param>
        public void ReportRunningStatus(IProgress<ITestBlockStatus> testBlockStatusProgress);

        /// <summary>
        /// Throws an exception if the test block is not in the test plan.
        /// </summary>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="testBlock">Test block.</param>
        /// <exception cref="Legacy.ArgumentException">Thrown when the test block is not in the test plan.</exception>
        public void ThrowExceptionIfTestBlockNotInTestPlan(TestPlan testPlan, TestBlock testBlock);

        /// <summary>
        /// Throws an exception if the device cannot run the test block.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="testBlock">Test block.</param>
        /// <exception cref="Legacy.ArgumentException">Thrown when the device cannot run the test block.</exception>
        public void ThrowExceptionIfDeviceCannotRunTestBlock(IDevice device, TestBlock testBlock);

        /// <summary>
        /// Throws an Exception if the action is not supported.
        /// </summary>
        /// <param name="supportedActions">Supported test block actions for this runner.</param>
        /// <param name="testBlockAction">Test block action instruction to execute.</param>
        /// <exception cref="Legacy.ArgumentOutOfRangeException">Thrown when the action is not supported.</exception>
        public void ThrowExceptionIfUnsupportedAction(IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction testBlockAction);

        /// <summary>
        /// Throws an exception if the user input length field is missing.
        /// </summary>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <exception cref="MissingFieldException">Thrown when the user input length field is missing.</exception>
        public void ThrowExceptionIfUserInputLengthisMissing(TestPlan testPlan, IEnumerable<CustomFieldValue> customFields);

        /// <summary>
        /// Throws an exception if the user input length field is invalid.
        /// </summary>
        /// <param name="testPlan">Test plan.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <exception cref="ArgumentException">Thrown when the user input length field is invalid.</exception>
        public void ThrowExceptionIfUserInputLengthIsInvalid(TestPlan testPlan, IEnumerable<CustomFieldValue> customFields);

        #endregion
    }
}
