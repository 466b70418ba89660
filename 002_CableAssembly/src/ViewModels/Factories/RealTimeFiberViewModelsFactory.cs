using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.ViewModels.Factories
{
    /// <summary>
    /// Real Time Fiber View Models Factory
    /// </summary>
    internal class RealTimeFiberViewModelsFactory
    {
        /// <summary>
        /// Creats the real time fiber view models.
        /// </summary>
        /// <param name="availableFibers">The available fibers.</param>
        /// <param name="currentFiber">The current fiber.</param>
        /// <param name="failedFibers">The failed fibers.</param>
        /// <returns></returns>
        public IReadOnlyList<RealTimeFiberViewModel> CreateRealTimeFiberViewModels(IEnumerable<string> availableFibers, string currentFiber, IEnumerable<string> failedFibers)
        {
            // failedFibers is searched once per fiber, so a lazy sequence is enumerated again each
            // time. A null currentFiber marks no fiber as current.
            return availableFibers.Select(fiber => new RealTimeFiberViewModel(fiber, failedFibers.Contains(fiber), fiber == currentFiber)).ToList();
        }
    }
}
