/*
 * Reading result with fixed values, built from a fiber, a measurement type, a wavelength and a raw
 * value, such as the simulated readings the specification resolver feeds to the evaluator. It
 * stores the fiber by name only and wraps the value with ReadingValue.FromDouble. Every property
 * is set once, in the constructor.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Models
{
    class SimulatedReadingResult
    : IReadingResult
    {
        public SimulatedReadingResult(Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Fiber fiber, EMeasurementType measurementType, int wavelength, double value)
        {
            Fiber = fiber.Name;
            // The mode is always Measurement, whatever the measurement type.
            MeasurementMode = EMeasurementMode.Measurement;
            MeasurementType = measurementType;
            Wavelength = wavelength;
            Reading = ReadingValue.FromDouble(value);
        }

        public string Fiber { get; private set; }
        public EMeasurementMode MeasurementMode { get; private set; }
        public EMeasurementType MeasurementType { get; private set; }
        public int Wavelength { get; private set; }
        public ReadingValue Reading { get; private set; }
    }
}
