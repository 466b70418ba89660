using System.Collections.Generic;

namespace CableAssembly.Results
{
    /// <summary>
    /// A fiber and its readings.
    /// </summary>
    internal interface IFiberReadingsEntry
    {
        /// <summary>
        /// Gets the name of the fiber.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the readings of the fiber.
        /// </summary>
        IReadOnlyList<ReadingEntryWithWavelength> Readings { get; }
    }
}
