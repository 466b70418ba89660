/*
 * Polarity core for a standalone PTM. Initialization and cleanup do nothing, and a cable is mapped
 * by one device call whose result is paired with the expected mapping.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    internal class PTMPolarityCore : IPolarityCore
    {
        #region IPolarityCore Methods

        public Task InitializePolarityMeterAsync(IPTM ptm, TestPlan testPlan, IReadOnlyList<PolarityCable> polarityStructure, IProgress<ITestBlockStatus> testBlockStatusProgress)
        {
            return Task.CompletedTask;
        }

        public async Task<PolarityResult> RunPolarityAsync(IPTM ptm, TestProcedure testProcedure, PolarityCable polarityCable, IProgress<ITestBlockStatus> testBlockStatusProgress, CancellationToken cancellationToken)
        {
            // Fiber numbers are reported 1-based from the cable offset: Offset 12 with 12 fibers
            // reports 13 through 24.
            testBlockStatusProgress.Report(new TestingPolarityFibersStatus(Enumerable.Range(polarityCable.Offset + 1, polarityCable.NumberOfFibers).ToList()));
            // The fiber count sent to the meter is the length of the procedure's expected mapping,
            // not the cable's NumberOfFibers.
            var mapping = await ptm.MapPolarityAsync(testProcedure.PolarityMapping.Count(), cancellationToken);
            return new PolarityResult(testProcedure.PolarityMapping, mapping, polarityCable.Offset);
        }

        public Task CleanupPolarityMeterAsync(IPTM ptm)
        {
            return Task.CompletedTask;
        }

        #endregion IPolarityCore Methods
    }
}
