/*
 * Keeps the per-channel polarity result table for a test block and an overall pass verdict, both
 * driven by messenger traffic while the view model is active. ActivateAsync registers the handlers
 * and builds the entries from the test block. Status messages mark channels as in progress or
 * clear slices of entries, and result messages fill entries and recompute the verdict. The verdict
 * stays null until every entry has a final status, and each change to it is pushed to observers.
 * InactivateAsync unregisters the handlers.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Testing;
using CableAssembly.Results;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.ViewModels;
internal class PolarityResultsViewModel : ViewModelBase, IResultsViewModel, IActivateableTestViewModel, Cybevel.Core.IObservable<bool?>
{
    /// <summary>
    /// Stays null until an activation with a non-null test block builds the entries; ClearResults
    /// allows for that, but the message handlers enumerate it directly.
    /// </summary>
    private List<PolarityResultEntry> results;
    /// <summary>
    /// Null means undecided, true means every entry passed, false means at least one entry did not
    /// pass.
    /// </summary>
    private bool? overallPassed = null;
    private readonly PolarityResultsBuilder polarityResultsBuilder;
    private readonly ITest test;
    /// <summary>
    /// Holds the observers of OverallPassed and is the only route by which they are notified.
    /// </summary>
    private readonly ObservableDelegate<bool?> observableDelegate;

    public PolarityResultsViewModel(ITest test, PolarityResultsBuilder polarityResultsBuilder) 
    {
        this.test = test;
        this.polarityResultsBuilder = polarityResultsBuilder;
        observableDelegate = new ObservableDelegate<bool?>();
        OverallPassed = null;
    }

    public override string Name => "Polarity results";

    public List<PolarityResultEntry> Results
    {
        get => results;
        private set => SetProperty(ref results, value);
    }
    public bool? OverallPassed
    {
        get => overallPassed;
        private set
        {
            // The manual check keeps observers from being notified when the value is unchanged, so
            // repeated resets to null send nothing.
            if(overallPassed != value)
            {
                SetProperty(ref overallPassed, value);
                observableDelegate.NotifyObservers(OverallPassed);
            }
        }
    }

    public Task ActivateAsync(TestBlock testBlock)
    {
        Messenger.Register<PolarityResultsViewModel, NewPolarityResultMessage>(this, (r, m) => r.HandleNewPolarityResultMessage(m));
        Messenger.Register<PolarityResultsViewModel, TestingPolarityFibersStatusMessage>(this, (r, m) => r.HandleTestingPolarityFibersStatusMessage(m));
        Messenger.Register<PolarityResultsViewModel, TestingPolarityCableStatusMessage>(this, (r, m) => r.HandleTestingPolarityCableStatusMessage(m));
        Messenger.Register<PolarityResultsViewModel, TestingDUTStatusMessage>(this, (r, m) => r.HandleTestingDUTStatusMessage(m));

        // A null block leaves the previous entries and verdict as they were.
        if (testBlock != null)
        {
            Results = polarityResultsBuilder.BuildPolarityResultEntries(testBlock);
            // New entries have no results yet, so the verdict goes back to undecided.
            OverallPassed = null;
        }
        return Task.CompletedTask;
    }

    public Task InactivateAsync()
    {
        Messenger.Unregister<TestBlockChangedMessage>(this);
        Messenger.Unregister<NewPolarityResultMessage>(this);
        Messenger.Unregister<TestingPolarityFibersStatusMessage>(this);
        Messenger.Unregister<TestingPolarityCableStatusMessage>(this);
        Messenger.Unregister<TestingDUTStatusMessage>(this);
        return Task.CompletedTask;
    }

    public void ClearResults()
    {
        OverallPassed = null;

        if (Results != null)
        {
            foreach (PolarityResultEntry result in Results)
            {
                result.ClearEntry();
            }
        }
    }

    private void HandleTestingPolarityFibersStatusMessage(TestingPolarityFibersStatusMessage message)
    {
        foreach (PolarityResultEntry result in Results)
        {
            // Entries already Passed or Failed keep their status; every other entry becomes
            // ActiveTesting when its channel is listed in the message, otherwise None.
            if (result.Status != EPolarityResultStatus.Passed && result.Status != EPolarityResultStatus.Failed)
            {
                if (message.Status.Fibers.Contains(result.Channel))
                {
                    result.Status = EPolarityResultStatus.ActiveTesting;
                }
                else
                {
                    result.Status = EPolarityResultStatus.None;
                }
            }
        }
    }

    private void HandleNewPolarityResultMessage(NewPolarityResultMessage message)
    {
        foreach(var mappingResult in message.Result.MappingResults)
        {
            // An entry is matched on both channel and expected detector; First throws if no built
            // entry matches a mapping result.
            var resultEntry = Results.First(result => result.Channel == mappingResult.Channel && result.ExpectedDetector == mappingResult.ExpectedDetector);
            resultEntry.SetEntry(mappingResult);
        }

        UpdateOverallPassed();
    }

    private void HandleTestingPolarityCableStatusMessage(TestingPolarityCableStatusMessage message)
    {
        // A cable's fibers are taken as a contiguous slice of Results starting at Offset. For
        // Offset 12 and NumberOfFibers 12, entries 12 to 23 are cleared, and Take simply yields
        // fewer entries when the slice runs past the end.
        var cableEntries = Results.Skip(message.Status.PolarityCable.Offset).Take(message.Status.PolarityCable.NumberOfFibers);
        foreach (var entry in cableEntries)
        {
            entry.ClearEntry();
        }

        // Cleared entries are no longer final, so the verdict becomes undecided again.
        OverallPassed = null;
    }
    private void HandleTestingDUTStatusMessage(TestingDUTStatusMessage message)
    {
        foreach (var cableTest in message.Status.PolarityCableTestInformation)
        {
            // Each cable in the device under test clears its own slice, computed the same way as
            // for a single cable.
            var cableEntries = Results.Skip(cableTest.Offset).Take(cableTest.NumberOfFibers);
            foreach (var entry in cableEntries)
            {
                entry.ClearEntry();
            }
        }

        OverallPassed = null;
    }

    private void UpdateOverallPassed()
    {
        // Any None or ActiveTesting entry means the run is incomplete, so the overall result stays
        // undecided rather than failed.
        if(Results.Any(result => result.Status == EPolarityResultStatus.None || result.Status == EPolarityResultStatus.ActiveTesting))
        {
            OverallPassed = null;
            return;
        }

        // With every entry decided and one of them Failed, this gives false. With an empty list
        // the check above finds nothing and All returns true.
        OverallPassed = Results.All(result => result.Status == EPolarityResultStatus.Passed);
    }

    public void Subscribe(Cybevel.Core.IObserver<bool?> observer)
    {
        // Passes the current verdict along with the new observer to the delegate.
        observableDelegate.Subscribe(observer, OverallPassed);
    }

    public void Unsubscribe(Cybevel.Core.IObserver<bool?> observer)
    {
        observableDelegate.Unsubscribe(observer);
    }

    public void WeakSubscribe(Cybevel.Core.IObserver<bool?> observer)
    {
        observableDelegate.WeakSubscribe(observer, OverallPassed);
    }
}
