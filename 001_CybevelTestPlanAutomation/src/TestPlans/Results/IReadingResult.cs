using Cybevel.Hardware.Devices.General;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Interface for classes that contains results.
    /// </summary>
    public interface IReadingResult
    {
        #region Properties

        /// <summary>
        /// Fiber in which the results were found.
        /// </summary>
        public string Fiber { get; }

        /// <summary>
        /// Measurement mode (Measure or Reference).
        /// </summary>
        public EMeasurementMode MeasurementMode { get; }

        /// <summary>
        /// Measurement type (RL, IL, RLa, RLb, RLT).
        /// </summary>
        public EMeasurementType MeasurementType { get; }

        /// <summary>
        /// The reading value.
        /// </summary>
        public ReadingValue Reading { get; }

        /// <summary>
        /// Wavelength at which measurement was made.
        /// </summary>
        public int Wavelength { get; }
        #endregion
    }
}
