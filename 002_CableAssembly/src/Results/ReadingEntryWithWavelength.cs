/*
 * Adds a wavelength to a reading entry. The default of -1 is used for readings not tied to one
 * wavelength, such as length.
 */
using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Results;

class ReadingEntryWithWavelength : ReadingEntry
{
    public ReadingEntryWithWavelength(EMeasurementType measurementType, EResolution ilResolution, int wavelength = -1) : base(measurementType, ilResolution)
    {
        this.Wavelength = wavelength;
    }

    public int Wavelength { get; private set; }
}
