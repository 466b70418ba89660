using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals that a test has been started.
    /// </summary>
    internal class TestStartedMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestStartedMessage"/> class.
        /// </summary>
        public TestStartedMessage()
        {
            // Null marks a start with no measurement mode given. Mode has a public setter, so
            // receivers may change it.
            Mode = null;
        }

        /// <param name="mode">Measurement mode.</param>
        public TestStartedMessage(EMeasurementMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Gets or sets the measurement mode.
        /// </summary>
        public EMeasurementMode? Mode { get; set; }
    }
}
