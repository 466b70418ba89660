using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent whenever a new measurement mode gets selected.
    /// </summary>
    /// <param name="newMeasurementMode">The new value.</param>
    internal class MeasurementModeChangedMessage
    {
        /// <summary>
        /// The mode is fixed at construction. Unlike TestStartedMessage, it is never null here
        /// because the type is not nullable.
        /// </summary>
        public MeasurementModeChangedMessage(EMeasurementMode newMeasurementMode)
        {
            NewMeasurementMode = newMeasurementMode;
        }

        /// <summary>
        /// Gets the new value of the selected measurement mode.
        /// </summary>
        public EMeasurementMode NewMeasurementMode { get; private set; }
    }
}
