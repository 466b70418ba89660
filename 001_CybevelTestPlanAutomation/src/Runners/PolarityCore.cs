/*
 * Dispatches polarity-meter initialization, measurement and cleanup to one of two internal cores,
 * chosen by the meter's runtime type. Meters implementing IRDP go to the RDP core; every other
 * meter goes to the PTM core.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.Runners
{
    internal class PolarityCore : IPolarityCore
    {
        private readonly PTMPolarityCore ptmPolarityCore;
        private readonly RDPPolarityCore rdpPolarityCore;

        /// <summary>
        /// Both cores are created once per instance. Only the RDP core receives the components
        /// provider.
        /// </summary>
        public PolarityCore(IRunnerComponentsProvider runnerComponentsProvider)
        {
            ptmPolarityCore = new();
            rdpPolarityCore = new(runnerComponentsProvider);
        }

        public Task InitializePolarityMeterAsync(IPTM polarityMeter, TestPlan testPlan, IReadOnlyList<PolarityCable> polarityStructure, IProgress<ITestBlockStatus> testBlockStatusProgress)
        {
            return GetCore(polarityMeter).InitializePolarityMeterAsync(polarityMeter, testPlan, polarityStructure, testBlockStatusProgress);
        }

        public Task<PolarityResult> RunPolarityAsync(IPTM polarityMeter, TestProcedure testProcedure, PolarityCable polarityCable, IProgress<ITestBlockStatus> testBlockStatusProgress, CancellationToken cancellationToken)
        {
            return GetCore(polarityMeter).RunPolarityAsync(polarityMeter, testProcedure, polarityCable, testBlockStatusProgress, cancellationToken);
        }

        public Task CleanupPolarityMeterAsync(IPTM polarityMeter)
        {
            return GetCore(polarityMeter).CleanupPolarityMeterAsync(polarityMeter);
        }

        /// <summary>
        /// The type test runs on every call, so one meter object reaches the same core for
        /// initialize, run and cleanup. A null meter fails "is IRDP" and lands on the PTM core.
        /// </summary>
        private IPolarityCore GetCore(IPTM polarityMeter) =>
            polarityMeter is IRDP ? rdpPolarityCore : ptmPolarityCore;
    }
}
