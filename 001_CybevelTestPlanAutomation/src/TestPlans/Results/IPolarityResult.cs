using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents an interface for polarity results. Used for providing results for a polarity measurement without exposing internal sensitive data.
    /// </summary>
    public interface IPolarityResult
    {
        #region Properties

        /// <summary>
        /// Mapping results of boolean type.
        /// </summary>
        public IReadOnlyList<OutputMappingResult> MappingResults { get; }

        /// <summary>
        /// If passed: true; if failed: false; if incomplete: null.
        /// </summary>
        public bool? Passed { get; }
        #endregion
    }
}
