// Stand-in for the RD-P instruments of the maker's instrument library: the state of a simulated polarity mapping session.
using Cybevel.Hardware.Devices.Polarity;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// The cables of a simulated RD-P's mapping session and the fibers whose output images were
    /// collected. Each collected fiber reaches the detector the fiber mapping gives for its
    /// assembly position (the fibers of the cables before it come first); a fiber not collected
    /// maps to null. Not thread-safe: its owner calls it under its own lock.
    /// </summary>
    internal class PolarityMappingSession
    {
        private readonly HashSet<(int CableIndex, int FiberNumber)> collectedFibers = [];

        private List<CableInformation> cables = [];

        public bool InProgress { get; private set; }

        public void Start(IEnumerable<CableInformation> cables)
        {
            this.cables = cables.ToList();
            collectedFibers.Clear();
            InProgress = true;
        }

        public void End()
        {
            collectedFibers.Clear();
            InProgress = false;
        }

        /// <exception cref="ArgumentOutOfRangeException">The session has no such cable or fiber.</exception>
        public void Collect(string deviceName, int cableIndex, int fiberNumber)
        {
            if (fiberNumber < 1 || fiberNumber > GetCable(deviceName, cableIndex).NumberOfFibers)
            {
                throw new ArgumentOutOfRangeException(null, $"Cable {cableIndex} has no fiber {fiberNumber}.");
            }

            collectedFibers.Add((cableIndex, fiberNumber));
        }

        public bool IsCollected(int cableIndex, int fiberNumber) => collectedFibers.Contains((cableIndex, fiberNumber));

        public void Clear() => collectedFibers.Clear();

        /// <summary>
        /// Entry n is the detector fiber n + 1 of the cable reaches, null for none.
        /// </summary>
        /// <exception cref="Exceptions.PolarityMappingFailedException">The mapping's failure chance struck.</exception>
        public IReadOnlyList<int?> Process(string deviceName, int cableIndex, SimulatedFiberMapping fiberMapping)
        {
            int firstPosition = cables.Take(cableIndex - 1).Sum(cable => cable.NumberOfFibers);
            return fiberMapping.Map(deviceName, firstPosition, GetCable(deviceName, cableIndex).NumberOfFibers)
                .Select((detector, fiber) => IsCollected(cableIndex, fiber + 1) ? detector : null)
                .ToList();
        }

        /// <summary>
        /// A cable of the session, by its index from 1.
        /// </summary>
        private CableInformation GetCable(string deviceName, int cableIndex)
        {
            if (cableIndex < 1 || cableIndex > cables.Count)
            {
                throw new ArgumentOutOfRangeException(null, $"{deviceName} maps no cable {cableIndex}.");
            }

            return cables[cableIndex - 1];
        }
    }
}
