/*
 * Groups the real-time measurement entries for one wavelength.
 */
namespace CableAssembly.Results;

using System.Collections.Generic;
using System.Linq;

class RealTimeWavelengthEntry
{
    public RealTimeWavelengthEntry(int wavelength, IEnumerable<RealTimeMeasurementEntry> measurementEntries)
    {
        this.Wavelength = wavelength;
        // The entries are copied into a list so a builder can append a length entry afterwards.
        this.MeasurementEntries = measurementEntries.ToList();
    }
    
    public int Wavelength { get; private set; }
    public List<RealTimeMeasurementEntry> MeasurementEntries { get; private set; }
}
