/*
 * Holds a named fiber's wavelength readings, copying the supplied sequence into a list at
 * construction so later changes to the source don't show in Readings.
 */
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Results
{
    internal class FiberReadingsEntry : IFiberReadingsEntry
    {
        public FiberReadingsEntry(string name, IEnumerable<ReadingEntryWithWavelength> readings)
        {
            Name = name;
            Readings = readings.ToList();
        }

        public string Name
        {
            get; private set;
        }

        public IReadOnlyList<ReadingEntryWithWavelength> Readings
        {
            get; private set;
        }
    }
}
