using CableAssembly.Models.Stations;
using System.Collections.Generic;

namespace CableAssembly.Messages
{
    /// <summary>
    /// <see cref="ICableAssemblyStation"/> list has been updated;
    /// <see cref="ICableAssemblyStation"/> instances require initialization/validation.
    /// </summary>
    internal class StationsUpdatedMessage
    {
        /// <summary>
        /// The list is stored by reference, not copied. Later changes the sender makes to the same
        /// list are visible to receivers.
        /// </summary>
        public StationsUpdatedMessage(IReadOnlyList<ICableAssemblyStation> updatedStations)
        {
            UpdatedStations = updatedStations;
        }

        /// <summary>
        /// Gets the updated station list.
        /// </summary>
        public IReadOnlyList<ICableAssemblyStation> UpdatedStations { get; private set; }
    }
}
