using System.Collections.Generic;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// A view model that shows the polarity result of each cable.
    /// </summary>
    internal interface IPolaritySummariesViewModel
    {
        /// <summary>
        /// Gets the polarity result of each cable.
        /// </summary>
        IReadOnlyList<PolarityCableResultViewModel> PolarityCableSummaries { get; }
    }
}
