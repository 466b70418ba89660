/*
 * Abstract base for runners that drive a measurement device of type T together with an IPTM
 * polarity meter in one test block. Readings and polarity results go back through separate
 * progress channels. The constructor fixes which actions the runner accepts. Running, referencing,
 * real-time cable runs and action handling are left to subclasses. A subclass also supplies the
 * components provider, which outside callers reach only through the configurable-components
 * interface.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners;

/// <summary>
/// T is the primary device and IPTM is the second device in the multi-device contract;
/// IReadingResult and IPolarityResult are their result types.
/// </summary>
public abstract class MeasurementAndPolarityTestBlockRunner<T> : IMultiDeviceTestBlockRunner<T, IPTM, IReadingResult, IPolarityResult>, ITestBlockRunnerActions,
    ITestBlockRunnerWithReferenceSupport<T, IReadingResult>, ITestBlockRunnerWithRealTimeSupport<T, IReadingResult>, ITestBlockRunnerWithConfigurableComponents
    where T : IDevice
{
    /// <summary>
    /// Private protected means only derived classes in this assembly can override or read it. The
    /// explicit interface member below forwards to it.
    /// </summary>
    private protected abstract Runners.Core.IRunnerComponentsProvider RunnerComponentsProvider { get; }
    public MeasurementAndPolarityTestBlockRunner()
    {
        // This list is the measurement-only list plus RetryPolarity, because this runner also runs
        // a polarity meter.
        SupportedActions = new List<ETestBlockAction>{ETestBlockAction.Abort, ETestBlockAction.Continue, ETestBlockAction.RetryAll,
                                               ETestBlockAction.RetryFailed, ETestBlockAction.RetryPolarity, ETestBlockAction.RetryCable,
                                               ETestBlockAction.Retry, ETestBlockAction.ChangeFiber, ETestBlockAction.Start,
                                               ETestBlockAction.End, ETestBlockAction.SavePartialResults, ETestBlockAction.LoadExistingResults,
                                               ETestBlockAction.SkipLoadingExistingResults, ETestBlockAction.ReferenceILOnly };
    }

    public IReadOnlyList<ETestBlockAction> SupportedActions { get; private set; }

    Runners.Core.IRunnerComponentsProvider ITestBlockRunnerWithConfigurableComponents.RunnerComponentsProvider => RunnerComponentsProvider;

    public abstract void ExecuteAction(ITestBlockAction action);
    public abstract Task ReferenceTestBlockAsync(T device, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields,
        IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress);
    public abstract Task RunCableRealTimeAsync(T device, TestPlan testPlan, TestBlock testBlock, int cableIndex,
        IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "");
    /// <summary>
    /// Readings from device go to resultsProgress, while results from secondDevice go to
    /// secondDeviceResultsProgress.
    /// </summary>
    public abstract Task RunTestBlockAsync(T device, IPTM secondDevice, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields,
        IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, IProgress<IPolarityResult> secondDeviceResultsProgress);
}
