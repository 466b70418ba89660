namespace CableAssembly.Results;

using System.Runtime.CompilerServices;

using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.TestPlans.Results;

/// <summary>
/// Holds a measurement with reading, specification pass/fail status, and advanced test specifications pass/fail
/// </summary>
class TestResultEntry : ReadingEntryWithWavelength
{
    /// <summary>
    /// Both pass flags start as null, meaning not evaluated.
    /// </summary>
    public TestResultEntry(EMeasurementType measurementType, EResolution ilResolution,
        int wavelength = -1) : base(measurementType, ilResolution, wavelength)
    {
        this.Passed = null;
        this.AdvancedSpecificationsPassed = null;
    }

    /// <summary>
    /// Gets or sets whether the measurement passed or failed based on the test specifications
    /// </summary>
    public bool? Passed
    {
        get => passed;
        set
        {
            passed = value;
            NotifyPropertyChanged(nameof(Passed));
        }
    }

    /// <summary>
    /// Gets or sets whether the measurement passed or failed based on the advanced test specifications
    /// </summary>
    public bool? AdvancedSpecificationsPassed
    {
        get => advancedSpecificationsPassed;
        set
        {
            advancedSpecificationsPassed = value;
            NotifyPropertyChanged(nameof(AdvancedSpecificationsPassed));
        }
    }

    /// <summary>
    /// Clears the test result
    /// </summary>
    /// <remarks>Notifies the UI that a change has occurred</remarks>
    public override void ClearEntry()
    {
        // The base call clears the reading first, then the pass flags are reset so no stale
        // verdict stays beside an empty reading.
        base.ClearEntry();

        this.Passed = null;
        this.AdvancedSpecificationsPassed = null;
    }

    private bool? passed;
    private bool? advancedSpecificationsPassed;
}
