/*
 * A reading entry for the real-time view. It adds nothing to ReadingEntry.
 */
namespace CableAssembly.Results;

using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.TestPlans.Results;

class RealTimeMeasurementEntry : ReadingEntry
{
    public RealTimeMeasurementEntry(EMeasurementType measurementType,
        EResolution ilResolution) : base(measurementType, ilResolution)
    {
    }
}
