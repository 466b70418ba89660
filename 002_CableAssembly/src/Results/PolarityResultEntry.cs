/*
 * Holds one row of polarity results, one per channel, and raises change notices so a bound view
 * stays current. The channel and expected detector are fixed when the row is built. SetEntry fills
 * the mapped detector and status from an OutputMappingResult, and ClearEntry resets both to the
 * untested state.
 */
namespace CableAssembly.Results;

using Cybevel.TestPlanAutomation.TestPlans.Results;

using System.ComponentModel;
using System.Runtime.CompilerServices;

class PolarityResultEntry : INotifyPropertyChanged
{
    #region Boilerplate
    /// <inheritdoc/>
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    } 
    #endregion

    public PolarityResultEntry(int channel, int expectedDetector)
    {
        Channel = channel;
        ExpectedDetector = expectedDetector;
        MappedDetector = null;
        Status = EPolarityResultStatus.None;
    }

    public EPolarityResultStatus Status
    {
        get => status;
        set
        {
            status = value;
            NotifyPropertyChanged();
            // Passed is computed from status and has no setter, so its change notice must be
            // raised here or bound views would keep showing the old pass/fail value.
            NotifyPropertyChanged(nameof(Passed));
        }
    }

    public int Channel
    {
        get => channel;
        private set
        {
            channel = value;
            NotifyPropertyChanged();
        }
    }

    public int ExpectedDetector
    {
        get => expectedDetector;
        private set
        {
            expectedDetector = value;
            NotifyPropertyChanged();
        }
    }
    
    public int? MappedDetector
    {
        get => mappedDetector;
        private set
        {
            mappedDetector = value;
            NotifyPropertyChanged();
        }
    }

    /// <summary>
    /// None, or any other status that is not Passed or Failed, gives null, which means the channel
    /// has not been tested yet.
    /// </summary>
    public bool? Passed => this.Status switch
    {
        EPolarityResultStatus.Passed => true,
        EPolarityResultStatus.Failed => false,
        _ => null,
    };
    
    public void SetEntry(OutputMappingResult result)
    {
        this.MappedDetector = result.MappedDetector;
        // If the result's Passed is null, the status becomes None and Passed reads null again.
        // MappedDetector still takes whatever the result reported.
        this.Status = result.Passed switch
        {
            null => EPolarityResultStatus.None,
            true => EPolarityResultStatus.Passed,
            false => EPolarityResultStatus.Failed,
        };
    }

    public void ClearEntry()
    {
        this.MappedDetector = null;
        this.Status = EPolarityResultStatus.None;
    }

    private int channel;
    private int expectedDetector;
    private int? mappedDetector;
    private EPolarityResultStatus status;
}
