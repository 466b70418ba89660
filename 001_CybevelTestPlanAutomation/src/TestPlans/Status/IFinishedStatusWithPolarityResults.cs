/*
 * Adds read-only polarity cable results to the finished status, beside its pass flag and source.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    public interface IFinishedStatusWithPolarityResults : IFinishedStatus
    {
        public IReadOnlyList<PolarityCableResult> PolarityResults { get; }
    }
}
