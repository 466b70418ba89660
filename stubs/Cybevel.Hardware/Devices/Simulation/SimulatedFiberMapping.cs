// Stand-in for the instruments of the maker's instrument library: the fibers a simulated polarity instrument sees.
using Cybevel.Hardware.Exceptions;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// Which detector each fiber of the assembly reaches, as a simulated polarity instrument
    /// sees it, and how often mapping fails. Unconfigured fibers reach the detector of their own
    /// number; mapping never fails unless configured to.
    /// </summary>
    public class SimulatedFiberMapping
    {
        private readonly Lock gate = new Lock();

        private List<int?> detectors = [];

        private int failureChance;

        /// <summary>
        /// Entry n is the detector fiber n + 1 of the assembly reaches, null for none.
        /// </summary>
        public void Configure(IEnumerable<int?> detectors)
        {
            lock (gate)
            {
                this.detectors = detectors.ToList();
            }
        }

        /// <summary>
        /// Percentage of mappings that fail: 0 never, 100 always.
        /// </summary>
        public void ConfigureFailureChance(int percent)
        {
            lock (gate)
            {
                failureChance = percent;
            }
        }

        /// <summary>
        /// The detectors reached by <paramref name="count"/> fibers from the 0-based assembly
        /// position <paramref name="firstPosition"/> on.
        /// </summary>
        /// <exception cref="PolarityMappingFailedException">The configured failure chance struck.</exception>
        internal List<int?> Map(string deviceName, int firstPosition, int count)
        {
            lock (gate)
            {
                if (Random.Shared.Next(100) < failureChance)
                {
                    throw new PolarityMappingFailedException($"{deviceName} could not map the fibers.");
                }

                return Enumerable.Range(firstPosition, count).Select(position => position < detectors.Count ? detectors[position] : position + 1).ToList();
            }
        }
    }
}
