namespace CableAssembly.Results;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Power;
using Cybevel.TestPlanAutomation.TestPlans.Results;

/// <summary>
/// Holds a reading
/// </summary>
class ReadingEntry : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ReadingEntry(EMeasurementType measurementType, EResolution ilResolution)
    {
        this.MeasurementType = measurementType;
        this.Reading = null;
        // The format is fixed at construction, so a later change of resolution needs new entries.
        this.format = this.GetMeasurementFormat(this.MeasurementType, ilResolution);
    }

    /// <summary>
    /// Gets the type of measurement that was made
    /// </summary>
    public EMeasurementType MeasurementType { get; private set; }

    /// <summary>
    /// Gets whether this entry has a reading
    /// </summary>
    public bool HasReading => this.Reading != null;

    /// <summary>
    /// Gets the reading this entry holds
    /// </summary>
    private ReadingValue Reading
    {
        get => reading;
        set
        {
            reading = value;
            NotifyPropertyChanged(nameof(FormattedReading));
            NotifyPropertyChanged(nameof(HasReading));
        }
    }

    /// <summary>
    /// Gets the display version of the reading
    /// </summary>
    public string FormattedReading => this.Reading is null
        ? string.Empty
        : double.IsNaN(this.Reading.Value) ? "--"
        : (this.Reading.RangeStatus switch
        {
            ERangeStatus.TooHigh => ">",
            ERangeStatus.TooLow => "<",
            _ => string.Empty,
        }) +
          this.Reading.Value.ToString(format);

    /// <summary>
    /// Sets the reading associated with this entry
    /// </summary>
    /// <remarks>Notifies the UI that a change has occurred</remarks>
    /// <param name="reading">The new reading</param>
    public void SetReading(ReadingValue reading)
    {
        this.Reading = reading;
    }

    /// <summary>
    /// Copies the reading from the source entry into this reading entry
    /// </summary>
    /// <param name="sourceEntry">Reading entry to copy reading from</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="sourceEntry"/> is null</exception>
    /// <remarks>This will notify the UI that a change has occurred</remarks>
    public void CopyReadingFrom(ReadingEntry sourceEntry)
    {
        // A null source throws rather than clearing this entry.
        if (sourceEntry is null)
        {
            throw new ArgumentNullException(nameof(sourceEntry));
        }

        // Assigning the property directly still raises change notifications, just as SetReading
        // does.
        if (sourceEntry.Reading is null)
        {
            this.Reading = null;
        }
        else
        {
            // A new ReadingValue is built so this entry does not share the source's instance.
            this.SetReading(new ReadingValue(sourceEntry.Reading.Value, sourceEntry.Reading.RangeStatus));
        }
    }

    /// <summary>
    /// Clears the results held by this entry
    /// </summary>
    /// <remarks>Notifies the UI that a change has occurred</remarks>
    public virtual void ClearEntry()
    {
        this.Reading = null;
    }

    /// <summary>
    /// Gets the format string used to display reading from a measurement
    /// </summary>
    /// <returns>Format string</returns>
    /// <exception cref="System.NotImplementedException">Unknown source of reading or test block resolution setting</exception>
    private string GetMeasurementFormat(EMeasurementType measurement, EResolution ilResolution)
    {
        switch (measurement)
        {
            case EMeasurementType.IL:
                // Only IL follows the resolution setting, and with one more decimal than the step:
                // 0.1 dB gives "F2", so 0.123 shows as "0.12".
                return ilResolution switch
                {
                    EResolution.R1dB => "F1",
                    EResolution.R0dot1dB => "F2",
                    EResolution.R0dot01dB => "F3",
                    _ => throw new System.NotImplementedException(),
                };
            // These types and Length always use one decimal whatever the resolution.
            case EMeasurementType.RL:
            case EMeasurementType.RLa:
            case EMeasurementType.RLb:
            case EMeasurementType.RLtotal:
                return "F1";
            case EMeasurementType.Length:
                return "F1";
            default:
                throw new NotImplementedException();
        }
    }

    private ReadingValue reading;
    private readonly string format;
}
