/*
 * Adds a read-only list of cable results to the finished status, so consumers get the pass flag,
 * its source and per-cable outcomes together.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    public interface IFinishedStatusWithCableResults : IFinishedStatus
    {
        #region Properties

        /// <summary>
        /// List of cable results.
        /// </summary>
        public IReadOnlyList<CableResult> CableResults { get; }
        #endregion
    }
}
