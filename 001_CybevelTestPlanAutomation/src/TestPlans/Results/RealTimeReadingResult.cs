using Cybevel.Hardware.Devices.General;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents the result of a measurement during Real-Time Reading mode
    /// </summary>
    public class RealTimeReadingResult : IReadingResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeReadingResult"/> class.
        /// </summary>
        /// <param name="fiber">The fiber being measured.</param>
        /// <param name="measurementType">Type of measurement that was performed.</param>
        /// <param name="wavelength">The wavelength measured at, in nm.</param>
        /// <param name="reading">The reading of the measurement.</param>
        public RealTimeReadingResult(string fiber, EMeasurementType measurementType, int wavelength, ReadingValue reading)
        {
            // The measurement mode is not taken as a parameter; it is always Measurement for this
            // type.
            this.Fiber = fiber;
            this.MeasurementType = measurementType;
            this.Wavelength = wavelength;
            // Stored as given; no null check is made on fiber or reading.
            this.Reading = reading;
        }

        /// <summary>
        /// The fiber being measured
        /// </summary>
        public string Fiber { get; private set; }

        /// <summary>
        /// The measurement mode, such as <c>Real-Time Reading</c> or <c>Test</c>.
        /// </summary>
        public EMeasurementMode MeasurementMode { get { return EMeasurementMode.Measurement; } }

        /// <summary>
        /// The type of measurement that was performed.
        /// </summary>
        public EMeasurementType MeasurementType { get; private set; }

        /// <summary>
        /// The wavelength that was measured at, in nm.
        /// </summary>
        public int Wavelength { get; private set; }

        /// <summary>
        /// The reading of the measurement.
        /// </summary>
        public ReadingValue Reading { get; private set; }
    }
}
