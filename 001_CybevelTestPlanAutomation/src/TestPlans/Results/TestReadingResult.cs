using Cybevel.Hardware.Devices.General;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents the result of a measurement during a Test
    /// </summary>
    public class TestReadingResult : IReadingResult
    {
        /// <summary>
        /// Internal so only this library creates test results; they are public read-only elsewhere.
        /// </summary>
        internal TestReadingResult(string fiber, EMeasurementMode measurementMode, EMeasurementType measurementType, int wavelength, ReadingValue reading, bool passed, bool advancedSpecificationsPassed)
        {
            this.Fiber = fiber;
            this.MeasurementMode = measurementMode;
            this.MeasurementType = measurementType;
            this.Wavelength = wavelength;
            this.Reading = reading;
            this.Passed = passed;
            this.AdvancedSpecificationsPassed = advancedSpecificationsPassed;
        }

        /// <summary>
        /// The fiber being measured
        /// </summary>
        public string Fiber { get; private set; }

        /// <summary>
        /// The measurement mode, such as <c>Real-Time Reading</c> or <c>Test</c>.
        /// </summary>
        public EMeasurementMode MeasurementMode { get; private set; }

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
        
        /// <summary>
        /// Whether the reading passed.
        /// </summary>
        public bool Passed { get; private set; }

        /// <summary>
        /// Whether the advanced specifications passed.
        /// </summary>
        public bool AdvancedSpecificationsPassed { get; private set; }

        /// <summary>
        /// Only this can change a result after construction; the expression evaluator uses it to
        /// mark advanced failures.
        /// </summary>
        internal void SetAdvancedSpecificationPassed(bool passed)
        {
            // Nothing sets it back to true, so one failing expression is enough to keep it false.
            this.AdvancedSpecificationsPassed = passed;
        }
    }
}
