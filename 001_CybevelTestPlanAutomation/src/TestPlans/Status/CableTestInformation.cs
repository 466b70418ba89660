using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Test cable information.
    /// </summary>
    public class CableTestInformation
    {
        /// <summary>
        /// Cable test information initializer.
        /// </summary>
        /// <param name="cable">Cable to test.</param>
        /// <param name="fibers">Fibers to test.</param>
        public CableTestInformation(Cable cable, IEnumerable<Fiber> fibers)
        {
            Cable = cable;
            // Fibers are copied into a list; the cable is held by reference.
            Fibers = fibers.ToList();
        }

        /// <summary>
        /// Cable to test.
        /// </summary>
        public Cable Cable { get; private set; }
        /// <summary>
        /// Fibers to test.
        /// </summary>
        public IReadOnlyList<Fiber> Fibers { get; private set; }
    }
}
