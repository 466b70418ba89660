/*
 * Prepares a return-loss meter for one test block before it measures. The whole sequence runs
 * inside the current runner core's RunOperationAndHandleErrorsAsync, so a failing device call is
 * handled by the core and reported through the status progress. It first sets remote interaction,
 * length mode and RL mode from the block specification, then picks a timeout and optionally the IL
 * resolution. Last, it chooses a peak height mode from the assembly's end-A termination. Every
 * device call uses the core's InternalCancellationToken.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Devices.Extensions;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Holds no state of its own beyond the provider, and reads the runner core from it on each
    /// call.
    /// </summary>
    internal class HardwareInitializationRunner
    {
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

        public HardwareInitializationRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
        }

        /// <summary>
        /// Settings come from the test block's specification and from the parent test plan's wizard
        /// data.
        /// </summary>
        public async Task InitializeRLMAsync(
            IRLM rlm,
            TestBlock testBlock,
            IProgress<ITestBlockStatus>? testBlockStatusProgress,
            CancellationToken cancellationToken)
        {
            await runnerComponentsProvider.CurrentRunnerCore.RunOperationAndHandleErrorsAsync(
                async () =>
                {
                    await rlm.SetInteractionModeAsync(EInteractionMode.Remote, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    await rlm.SetLengthModeAsync(testBlock.Specification.AssemblyLength, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    // Only the first procedure's RL mode is applied, so the specification must
                    // hold at least one procedure or the index throws.
                    await rlm.SetRLModeAsync(testBlock.Specification.Procedures[0].RLMode, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    // properly handle the long sweep-time for MRLM in multireflection mode
                    if (testBlock.Specification.AssemblyLength == ELengthMode.MRLM && testBlock.Specification.Procedures[0].RLMode == ERLMode.Multireflection)
                    {
                        rlm.SetTimeout(ETimeout.Extended);
                    }
                    else
                    {
                        rlm.SetTimeout(ETimeout.Normal);
                    }
                    // IL resolution is written when the device supports it, or when the requested
                    // resolution is anything but HighResolution. Example: a device without support
                    // and a HighResolution request skips the call.
                    if (rlm.SupportsILResolution || (testBlock.ParentTestPlan.WizardData.Equipment.ILResolution != EResolution.HighResolution))
                    {
                        await rlm.SetILResolutionAsync(testBlock.ParentTestPlan.WizardData.Equipment.ILResolution, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    }
                    // Clears the extensions' peak-height-mode cache before the support query and
                    // the setting below.
                    RLMExtensions.ClearPeakHeightModeCache();
                    if (await rlm.GetSupportsPeakHeightModesAsync(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken))
                    {
                        // An Angled end-A termination selects the Internal peak height mode, and
                        // any other termination type selects Measured.
                        if (testBlock.ParentTestPlan.WizardData.Assembly.TerminationTypeEndA == TestPlans.Wizard.ETerminationType.Angled)
                        {
                            await rlm.SetPeakHeightModeAsync(Devices.Extensions.EPeakHeightMode.Internal, runnerComponentsProvider.CurrentRunnerCore.CatalogProvider, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                        }
                        else
                        {
                            await rlm.SetPeakHeightModeAsync(Devices.Extensions.EPeakHeightMode.Measured, runnerComponentsProvider.CurrentRunnerCore.CatalogProvider, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                        }
                    }
                }, testBlockStatusProgress);
        }
    }
}
