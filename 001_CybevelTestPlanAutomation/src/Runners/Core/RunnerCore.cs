/*
 * Provides the services that test block runners share. It tracks the current status and the
 * actions allowed in it, and hands user actions from callers to waiting runners. Each
 * ReportXAndGetAction method stores the status and its allowed actions, reports it through the
 * IProgress, then awaits the next item from the action buffer. ExecuteAction is the producer side:
 * it validates an action against both the runner's supported list and the currently available list
 * before enqueuing it. Other helpers run operations with user-driven retry on error and validate
 * test plan, device and custom field input.
 */
using Cybevel.Core.Threading;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using Cybevel.Core.Localization;
using System.Globalization;

namespace Cybevel.TestPlanAutomation.Runners.Core;

internal class RunnerCore : IRunnerCore
{
    private readonly TestBlockActionToStringConverter testBlockActionToStringConverter;
    private readonly IResettableCancellationTokenSourceProvider internalCancellationTokenSourceProvider;
    private readonly IActionBufferProvider actionBufferProvider;

    public RunnerCore(
        IResettableCancellationTokenSourceProvider internalCancellationTokenSourceProvider,
        IActionBufferProvider actionBufferProvider,
        ICatalogProvider catalogProvider
        )
    {
        CatalogProvider = catalogProvider;
        this.internalCancellationTokenSourceProvider = internalCancellationTokenSourceProvider;
        this.actionBufferProvider = actionBufferProvider;

        // A single converter is built from the catalog provider and reused to name actions in
        // error messages.
        testBlockActionToStringConverter = new(catalogProvider);
    }

    public ICatalogProvider CatalogProvider { get; private set; }

    /// <summary>
    /// The token is read from the provider's current source on every access. Swapping the source,
    /// as RunOperationWithSuspendedCancellationAsync does, changes what later callers observe.
    /// </summary>
    public CancellationToken InternalCancellationToken => internalCancellationTokenSourceProvider.CurrentCancellationTokenSource.Token;
    public EStatus Status { get; set; }
    /// <summary>
    /// Assigned by Reset and by ReportStatus, and checked by ExecuteAction.
    /// </summary>
    public IReadOnlyList<ETestBlockAction> AvailableActions { get; set; } = null!;

    /// <summary>
    /// The actions of the runner that last called ExecuteAction; empty until then.
    /// </summary>
    public IReadOnlyList<ETestBlockAction> SupportedActions { get; private set; } = [];

    /// <summary>
    /// Returns to a clean state: no status, no available actions, an emptied action buffer and a
    /// reset cancellation source.
    /// </summary>
    public void Reset()
    {
        Status = EStatus.None;
        AvailableActions = [];

        actionBufferProvider.CurrentActionBuffer.Reset();
        internalCancellationTokenSourceProvider.CurrentCancellationTokenSource.Reset();
    }

    /// <summary>
    /// Two checks run in turn. An action the runner does not support raises ArgumentException. A
    /// supported action not allowed by the last reported status raises InvalidOperationException.
    /// SupportedActions is updated before either check, so even a rejected call changes it.
    /// </summary>
    public void ExecuteAction(IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction testBlockAction)
    {
        SupportedActions = supportedActions;
        ThrowExceptionIfUnsupportedAction(supportedActions, testBlockAction);

        if (!AvailableActions.Contains(testBlockAction.Action))
        {
            throw new InvalidOperationException(string.Format(CatalogProvider.CurrentCatalog.GetString("Action cannot be executed in current test block execution state. Action: {0}."), testBlockActionToStringConverter.Convert(testBlockAction.Action)));
        }

        // The enqueue is not awaited. The runner awaiting DequeueAsync in one of the
        // ReportXAndGetAction methods receives the action.
        _ = actionBufferProvider.CurrentActionBuffer.EnqueueAsync(testBlockAction);
    }

    /// <summary>
    /// The allowed actions come from the ErrorStatus passed in, unlike the string and exception
    /// overloads, which fix them to Retry and Abort.
    /// </summary>
    public async Task<ITestBlockAction> ReportErrorAndGetAction(ErrorStatus status, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        ReportStatus(testBlockStatusProgress, status);
        return await actionBufferProvider.CurrentActionBuffer.DequeueAsync();
    }

    public async Task<ITestBlockAction> ReportErrorAndGetAction(string error, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        ReportStatus(testBlockStatusProgress, new ErrorStatus(error, [ETestBlockAction.Retry, ETestBlockAction.Abort]));
        return await actionBufferProvider.CurrentActionBuffer.DequeueAsync();
    }

    public async Task<ITestBlockAction> ReportErrorAndGetAction(Exception error, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        ReportStatus(testBlockStatusProgress, new ErrorStatus(error, [ETestBlockAction.Retry, ETestBlockAction.Abort]));
        return await actionBufferProvider.CurrentActionBuffer.DequeueAsync();
    }

    public async Task<ITestBlockAction> ReportStatusAndGetAction(ITestBlockStatus status, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        ReportStatus(testBlockStatusProgress, status);
        return await actionBufferProvider.CurrentActionBuffer.DequeueAsync();
    }

    /// <summary>
    /// Returns at once if cancellation is already requested. An OperationCanceledException ends the
    /// loop quietly. Any other exception is reported with Retry and Abort and then waits for the
    /// choice: Abort stops, and anything else reports Running and runs the operation again. No
    /// exception leaves this method.
    /// </summary>
    public async Task RunOperationAndHandleErrorsAsync(Action operation, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        var retry = true;

        if (InternalCancellationToken.IsCancellationRequested) return;

        while (retry)
        {
            try
            {
                operation();
                retry = false;
            }
            catch (OperationCanceledException) // cancellation was requested by the application
            {
                retry = false;
            }
            catch (Exception error)
            {
                if ((await ReportErrorAndGetAction(error, testBlockStatusProgress)).Action == ETestBlockAction.Abort) break;

                ReportRunningStatus(testBlockStatusProgress);

            }
        }
    }


    /// <summary>
    /// Same retry loop as the synchronous overload, with the operation awaited so exceptions from
    /// the task are caught too.
    /// </summary>
    public async Task RunOperationAndHandleErrorsAsync(Func<Task> operation, IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        var retry = true;

        if (InternalCancellationToken.IsCancellationRequested) return;

        while (retry)
        {
            try
            {
                await operation();
                retry = false;
            }
            catch (OperationCanceledException) // cancellation was requested by the application
            {
                retry = false;
            }
            catch (Exception error)
            {
                if ((await ReportErrorAndGetAction(error, testBlockStatusProgress)).Action == ETestBlockAction.Abort) break;

                ReportRunningStatus(testBlockStatusProgress);
            }
        }
    }

    /// <summary>
    /// Installs a fresh cancellation source so the operation runs under a token that has not been
    /// cancelled. The provider's Reset is called in finally, even when the operation throws.
    /// </summary>
    public async Task RunOperationWithSuspendedCancellationAsync(Func<Task> operation)
    {
        internalCancellationTokenSourceProvider.SetCancellationTokenSource(new ResettableCancellationTokenSource());

        try
        {
            await operation();
        }
        finally
        {
            internalCancellationTokenSourceProvider.Reset();
        }
    }

    /// <summary>
    /// Status and AvailableActions are stored before the report, so ExecuteAction validates against
    /// the status the user is shown.
    /// </summary>
    public void ReportStatus(IProgress<ITestBlockStatus> testBlockStatusProgress, ITestBlockStatus status)
    {
        Status = status.Status;
        AvailableActions = status.AvailableActions;

        testBlockStatusProgress.Report(status);
    }

    /// <summary>
    /// While running, Abort is the only allowed action.
    /// </summary>
    public void ReportRunningStatus(IProgress<ITestBlockStatus> testBlockStatusProgress)
    {
        ReportStatus(testBlockStatusProgress, new TestBlockStatus(EStatus.Running, [ETestBlockAction.Abort]));
    }

    public void ThrowExceptionIfTestBlockNotInTestPlan(TestPlan testPlan, TestBlock testBlock)
    {
        if (!testPlan.TestBlocks.Contains(testBlock))
        {
            throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The specified test plan ({0}) does not contain the specified test block ({1})."), testPlan.Name, testBlock.Name));
        }
    }

    /// <summary>
    /// Only ILRL and Polarity blocks are checked against the device type; other block types are
    /// accepted for any device.
    /// </summary>
    public void ThrowExceptionIfDeviceCannotRunTestBlock(IDevice device, TestBlock testBlock)
    {
        switch (testBlock.Type)
        {
            case ETestBlockType.ILRL:
                if (device is not Hardware.Devices.ReturnLoss.IRLM)
                    throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The {0} cannot run the specified test block ({1}). The test block is an IL/RL test block."), device.Name, testBlock.Name));
                break;
            case ETestBlockType.Polarity:
                if (device is not Hardware.Devices.Polarity.IPTM)
                    throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The {0} cannot run the specified test block ({1}). The test block is a polarity test block."), device.Name, testBlock.Name));
                break;
            default:
                break;
        }
    }

    public void ThrowExceptionIfUnsupportedAction(IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction testBlockAction)
    {
        if (!supportedActions.Contains(testBlockAction.Action))
        {
            throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The test block action is not supported by the test block runner. Action: {0}."), testBlockActionToStringConverter.Convert(testBlockAction.Action)));
        }
    }

    /// <summary>
    /// The "Length" field is required only when the plan's IL compensation uses a user input
    /// length.
    /// </summary>
    public void ThrowExceptionIfUserInputLengthisMissing(TestPlan testPlan, IEnumerable<CustomFieldValue> customFields)
    {
        if (testPlan.WizardData.ILCompensationSettings is not null && testPlan.WizardData.ILCompensationSettings.UseUserInputLength)
        {
            if (!customFields.Any(customField => customField.Name == "Length"))
            {
                throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The specified test plan ({0}) requires a user input length. The custom fields do not contain a \"Length\" field."), testPlan.Name));
            }
        }
    }

    /// <summary>
    /// Dereferences the "Length" field, so ThrowExceptionIfUserInputLengthisMissing must run first.
    /// Parsing uses the invariant culture without thousands separators. For example, "12.5" passes,
    /// "1,5" is rejected as not a number, and "0" or "-3" parse but fail the greater-than-zero
    /// check.
    /// </summary>
    public void ThrowExceptionIfUserInputLengthIsInvalid(TestPlan testPlan, IEnumerable<CustomFieldValue> customFields)
    {
        var length = customFields.FirstOrDefault(customField => customField.Name == "Length");
        if (testPlan.WizardData.ILCompensationSettings is not null && testPlan.WizardData.ILCompensationSettings.UseUserInputLength)
        {
            if (!double.TryParse(length!.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double convertedLength))
            {
                throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The specified test plan ({0}) requires a user input length. The specified length is not a valid number. Length: {1}."), testPlan.Name, length.Value));
            }

            if (convertedLength <= 0)
            {
                throw new ArgumentException(string.Format(CatalogProvider.CurrentCatalog.GetString("The specified test plan ({0}) requires a user input length. The specified length must be greater than 0. Length: {1}."), testPlan.Name, length.Value));
            }
        }
    }
}
