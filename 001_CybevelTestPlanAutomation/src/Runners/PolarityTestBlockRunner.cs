/*
 * Abstract base for runners whose only device is an IPTM polarity meter and which report
 * IPolarityResult values. The constructor fixes which actions the runner accepts. Subclasses
 * supply the components provider and implement both action handling and block execution.
 */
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
/// It implements neither the reference nor the real-time interface, so this runner cannot reference
/// or run a single cable live.
/// </summary>
public abstract class PolarityTestBlockRunner : ITestBlockRunner<IPTM, IPolarityResult>, ITestBlockRunnerActions, ITestBlockRunnerWithConfigurableComponents
{
    private protected abstract Runners.Core.IRunnerComponentsProvider RunnerComponentsProvider { get; }
    public PolarityTestBlockRunner()
    {
        // This list leaves out RetryCable, ChangeFiber, Start and ReferenceILOnly, which the
        // measurement runners accept.
        SupportedActions = new List<ETestBlockAction>{ETestBlockAction.Abort, ETestBlockAction.Continue, ETestBlockAction.RetryAll,
                                               ETestBlockAction.RetryFailed, ETestBlockAction.RetryPolarity,
                                               ETestBlockAction.Retry, ETestBlockAction.End, ETestBlockAction.LoadExistingResults,
                                               ETestBlockAction.SkipLoadingExistingResults, ETestBlockAction.SavePartialResults};
    }

    public IReadOnlyList<ETestBlockAction> SupportedActions { get; private set; }

    Runners.Core.IRunnerComponentsProvider ITestBlockRunnerWithConfigurableComponents.RunnerComponentsProvider => RunnerComponentsProvider;

    public abstract void ExecuteAction(ITestBlockAction action);
    public abstract Task RunTestBlockAsync(IPTM device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields,
        IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IPolarityResult> resultsProgress);
}
