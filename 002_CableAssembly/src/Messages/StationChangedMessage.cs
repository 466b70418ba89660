using Cybevel.TestPlanAutomation.Stations;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the station changes.
    /// </summary>
    /// <param name="newStation">The new station.</param>
    internal class StationChangedMessage
    {
        /// <summary>
        /// The station is stored as given, without a null check, and cannot be replaced afterwards.
        /// </summary>
        public StationChangedMessage(IStation newStation)
        {
            NewStation = newStation;
        }

        /// <summary>
        /// Gets the new station.
        /// </summary>
        public IStation NewStation { get; private set; }
    }
}
