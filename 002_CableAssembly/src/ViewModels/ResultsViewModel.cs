/*
 * Holds the results screen's state for a cable test: per-fiber reference and measurement result
 * lists, per-cable pass/fail and show-all flags, and an overall verdict. ActivateAsync subscribes
 * the message handlers and rebuilds the lists and maps from the test block through ResultsBuilder,
 * carrying old reference readings over when the tracker holds a reference; InactivateAsync
 * unsubscribes them. While a test runs, status messages clear the entries about to be retested and
 * reset verdicts, result messages write readings into the matching entry and update that cable's
 * verdict, and the finished message collapses the last cable and computes OverallPassed. The maps
 * are changed in place, so each change raises its property notification by hand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CableAssembly.Messages;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Testing;
using CableAssembly.Results;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace CableAssembly.ViewModels;
internal class ResultsViewModel : ViewModelBase, IResultsViewModel, IActivateableTestViewModel
{
    private readonly ResultsBuilder resultsBuilder;

    private List<FiberResultsEntry> referenceResults;
    public List<FiberResultsEntry> ReferenceResults
    {
        get => referenceResults;
        private set
        {
            SetProperty(ref referenceResults, value);
        }
    }

    private List<FiberResultsEntry> measurementResults;
    public List<FiberResultsEntry> MeasurementResults
    {
        get => measurementResults;
        private set
        {
            SetProperty(ref measurementResults, value);
        }
    }

    /// <summary>
    /// Per-cable flag handed to each fiber's UpdateIsVisible; handlers write into this same
    /// dictionary and then raise OnPropertyChanged themselves, because no new instance is assigned.
    /// </summary>
    private Dictionary<Cable, bool> cableToShowAllFiberResultsMap;
    public Dictionary<Cable, bool> CableToShowAllFiberResultsMap
    {
        get => cableToShowAllFiberResultsMap;
        set
        {
            cableToShowAllFiberResultsMap = value;
            OnPropertyChanged(nameof(CableToShowAllFiberResultsMap));
        }
    }

    /// <summary>
    /// Null means no verdict yet; it is reset when a test, DUT or cable starts, becomes false once
    /// any result fails, and becomes true only after every result of the cable has a passing
    /// reading.
    /// </summary>
    private Dictionary<Cable, bool?> cableToPassFailMap;
    public Dictionary<Cable, bool?> CableToPassFailMap
    {
        get => cableToPassFailMap;
        set => SetProperty(ref cableToPassFailMap, value);
    }

    private bool overallPassed;
    public bool OverallPassed
    {
        get => overallPassed;
        private set => SetProperty(ref overallPassed, value);
    }

    public override string Name
    {
        get
        {
            return "Results";
        }
    }

    private FiberResultsEntry targetEntry;
    public FiberResultsEntry TargetEntry
    {
        get => targetEntry;
        private set => SetProperty(ref targetEntry, value);
    }

    private FiberResultsEntry referenceTargetEntry;
    public FiberResultsEntry ReferenceTargetEntry
    {
        get => referenceTargetEntry;
        private set => SetProperty(ref referenceTargetEntry, value);
    }

    private EResultsDisplayMode resultsDisplayMode;

    public EResultsDisplayMode ResultsDisplayMode
    {
        get => resultsDisplayMode;
        private set => SetProperty(ref resultsDisplayMode, value);
    }

    private RelayCommand<Cable> showAllFiberResultsCommand;
    /// <summary>
    /// Created on first access and cached; canExecute always returns true, and a cable that is not
    /// a key of the map is ignored.
    /// </summary>
    public RelayCommand<Cable> ShowAllFiberResultsCommand
    {
        get
        {
            if (showAllFiberResultsCommand is null)
                showAllFiberResultsCommand = new RelayCommand<Cable>((cable) =>
                {
                    if (CableToShowAllFiberResultsMap.ContainsKey(cable))
                    {
                        CableToShowAllFiberResultsMap[cable] = true;
                        UpdateFiberVisibilities(cable, true);
                    }
                }, (cable) => true);
            return showAllFiberResultsCommand;
        }
    }

    private RelayCommand<Cable> hidePassedFiberResultsCommand;
    public RelayCommand<Cable> HidePassedFiberResultsCommand
    {
        get
        {
            if (hidePassedFiberResultsCommand is null)
                hidePassedFiberResultsCommand = new RelayCommand<Cable>((cable) =>
                {
                    if (CableToShowAllFiberResultsMap.ContainsKey(cable))
                    {
                        CableToShowAllFiberResultsMap[cable] = false;
                        UpdateFiberVisibilities(cable, false);
                    }
                }, (cable) => true);
            return hidePassedFiberResultsCommand;
        }
    }

    /// <summary>
    /// currentCable is the cable whose measurement results arrived last and whose results are
    /// expanded; testingCable comes from the latest TestingCableStatus message and picks the right
    /// fiber when fiber names repeat across cables.
    /// </summary>
    private Cable currentCable;
    private Cable testingCable;
    private readonly ReferenceTracker referenceTracker;

    public ResultsViewModel(ReferenceTracker referenceTracker, ResultsBuilder resultsBuilder)
    {
        this.referenceTracker = referenceTracker;
        this.resultsBuilder = resultsBuilder;
    }

    /// <summary>
    /// Only measurement entries are updated; reference entries keep their visibility.
    /// </summary>
    private void UpdateFiberVisibilities(Cable cable, bool showAllFiberResults)
    {
        foreach (FiberResultsEntry fiber in MeasurementResults.Where(fiber => fiber.Cable == cable))
        {
            fiber.UpdateIsVisible(showAllFiberResults);
        }
    }

    public Task ActivateAsync(TestBlock testBlock)
    {
        // The handlers run only between this call and InactivateAsync, which removes all six
        // subscriptions.
        Messenger.Register<ResultsViewModel, NewTestResultMessage>(this, (r, m) => r.HandleNewTestResultMessage(m));
        Messenger.Register<ResultsViewModel, TestStartedMessage>(this, (r, m) => r.HandleTestStartedMessage(m));
        Messenger.Register<ResultsViewModel, FinishedStatusMessage>(this, (r, m) => r.HandleFinishedStatusMessage(m));
        Messenger.Register<ResultsViewModel, NoTestStatusMessage>(this, (r, m) => r.HandleNoTestStatusMessage(m));
        Messenger.Register<ResultsViewModel, TestingDUTStatusMessage>(this, (r, m) => r.HandleTestingDUTStatusMessage(m));
        Messenger.Register<ResultsViewModel, TestingCableStatusMessage>(this, (r, m) => r.HandleTestingCableStatusMessage(m));

        if (testBlock is not null)
        {
            // The display mode is taken from the first procedure only, so the specification needs
            // at least one procedure.
            ResultsDisplayMode = testBlock.Specification.Procedures[0].ResultsDisplayMode;

            // The old list is kept because the rebuilt entries are new objects; readings are
            // copied over only when the tracker holds a reference, and otherwise they are dropped
            // with the old list.
            var oldReferenceResults = ReferenceResults;
            ReferenceResults = resultsBuilder.BuildReferenceResultsEntries(testBlock);

            if (referenceTracker.HasTrackedReference)
            {
                TransferResults(oldReferenceResults, ReferenceResults);
            }

            // Measurement results and both maps are rebuilt on every activation with a test block;
            // a null block leaves all of them as they were.
            MeasurementResults = resultsBuilder.BuildMeasurementResultsEntries(testBlock);
            CableToPassFailMap = resultsBuilder.BuildCableToPassFailMap(testBlock);
            CableToShowAllFiberResultsMap = resultsBuilder.BuildCableToShowAllFiberResultsMap(testBlock);
        }
        return Task.CompletedTask;
    }

    public Task InactivateAsync()
    {
        Messenger.Unregister<NewTestResultMessage>(this);
        Messenger.Unregister<TestStartedMessage>(this);
        Messenger.Unregister<FinishedStatusMessage>(this);
        Messenger.Unregister<NoTestStatusMessage>(this);
        Messenger.Unregister<TestingCableStatusMessage>(this);
        Messenger.Unregister<TestingDUTStatusMessage>(this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Without a target every reference reading is cleared; with one, only results of that
    /// measurement type are, so clearing Length leaves the other types' readings in place.
    /// </summary>
    public void ClearReferenceResults(EMeasurementType? target = null)
    {
        foreach (var fiberResults in ReferenceResults)
            foreach (var testResult in fiberResults.TestResults)
            {
                if (target.HasValue && testResult.MeasurementType != target)
                    continue;
                testResult.ClearEntry();
            }
        // Entries changed in place, so the list property is announced again for the view.
        OnPropertyChanged(nameof(ReferenceResults));
    }

    /// <summary>
    /// Clears every measurement reading and sets each cable's verdict back to null; reference
    /// results are left alone.
    /// </summary>
    public void ClearResults()
    {
        OverallPassed = false;

        foreach (var fiberResults in MeasurementResults)
            foreach (var testResult in fiberResults.TestResults)
                testResult.ClearEntry();

        // Keys come from the show-all map, so both maps are expected to hold the same cables.
        foreach (var key in CableToShowAllFiberResultsMap.Keys)
            CableToPassFailMap[key] = null;
        OnPropertyChanged(nameof(CableToPassFailMap));
    }

    /// <summary>
    /// Only a false verdict fails the run; null and true both count as passing, so an empty or
    /// all-null map yields true. For example {A: true, B: null} gives true and {A: true, B: false}
    /// gives false.
    /// </summary>
    private void UpdateOverallPassed()
    {
        foreach (var passFail in CableToPassFailMap.Values)
        {
            if (passFail == false)
            {
                OverallPassed = false;
                return;
            }
        }
        OverallPassed = true;
    }

    /// <summary>
    /// Source and destination are distinct objects, so fibers are matched by cable name and fiber
    /// name, and test results by measurement type and wavelength; First throws if the rebuilt list
    /// has no match for an old entry.
    /// </summary>
    private void TransferResults(List<FiberResultsEntry> sourceResults, List<FiberResultsEntry> destinationResults)
    {
        foreach (var sourceFiberResultsEntry in sourceResults)
        {
            var destinationFiberResultsEntry = destinationResults.First(fiberResults => fiberResults.Cable.Name == sourceFiberResultsEntry.Cable.Name
                && fiberResults.Name == sourceFiberResultsEntry.Name);

            foreach (var sourceTestResultEntry in sourceFiberResultsEntry.TestResults)
            {
                var destinationTestResultEntry = destinationFiberResultsEntry.TestResults.First(testResult => testResult.MeasurementType == sourceTestResultEntry.MeasurementType
                    && testResult.Wavelength == sourceTestResultEntry.Wavelength);

                destinationTestResultEntry.CopyReadingFrom(sourceTestResultEntry);
                destinationTestResultEntry.Passed = sourceTestResultEntry.Passed;
                destinationTestResultEntry.AdvancedSpecificationsPassed = sourceTestResultEntry.AdvancedSpecificationsPassed;
            }
        }
    }

    private void HandleNewTestResultMessage(NewTestResultMessage message)
    {
        List<FiberResultsEntry> results = null;
        switch (message.Result.MeasurementMode)
        {
            case EMeasurementMode.Measurement:
                results = MeasurementResults;
                break;
            case EMeasurementMode.Reference:
                results = ReferenceResults;
                break;
        }
        // Looks up the fiber on the cable under test first; if none matches there, the first entry
        // with this name wins; the result is thrown if no entry matches or the
        // mode was neither Measurement nor Reference.
        var fiber = results.FirstOrDefault(fiberResults => fiberResults.Cable == testingCable && fiberResults.Name == message.Result.Fiber)
            ?? results.First(fiberResults => fiberResults.Name == message.Result.Fiber);
        results.Last(fiberResults => fiberResults.Cable == fiber.Cable);

        // The entry just written becomes the target of its own list, so reference and measurement
        // targets are tracked separately.
        switch (message.Result.MeasurementMode)
        {
            case EMeasurementMode.Measurement:
                TargetEntry = fiber;
                break;
            case EMeasurementMode.Reference:
                ReferenceTargetEntry = fiber;
                break;
        }

        // Length results match on measurement type alone and ignore wavelength, so the first Length
        // entry of the fiber takes the reading; other types need both type and wavelength to
        // match.
        var testResult = fiber.TestResults.First(testResult => testResult.MeasurementType == message.Result.MeasurementType
                && (testResult.Wavelength == message.Result.Wavelength || message.Result.MeasurementType == EMeasurementType.Length));
        testResult.SetReading(message.Result.Reading);
        testResult.Passed = message.Result.Passed;
        testResult.AdvancedSpecificationsPassed = message.Result.AdvancedSpecificationsPassed;

        // Verdicts and the show-all flags react only to measurement results; reference readings
        // stop after being stored.
        if (message.Result.MeasurementMode == EMeasurementMode.Measurement)
        {
            // The first measurement from a new cable collapses the previous cable and expands the
            // new one; later results on the same cable change nothing here.
            if (currentCable != fiber.Cable)
            {
                if (currentCable != null)
                    CableToShowAllFiberResultsMap[currentCable] = false;
                currentCable = fiber.Cable;
                CableToShowAllFiberResultsMap[currentCable] = true;
                OnPropertyChanged(nameof(CableToShowAllFiberResultsMap));
            }

            // Measurement results must carry both Passed and AdvancedSpecificationsPassed, since
            // Value throws on null; one failing result marks the whole cable failed.
            if (!testResult.Passed.Value || !testResult.AdvancedSpecificationsPassed.Value)
            {
                CableToPassFailMap[fiber.Cable] = false;
                OnPropertyChanged(nameof(CableToPassFailMap));
            }
            else if (!results.Where(fiberResults => fiberResults.Cable == fiber.Cable)
                .SelectMany(fiberResults => fiberResults.TestResults)
                .Any(testResult => !testResult.HasReading || !testResult.Passed.Value || !testResult.AdvancedSpecificationsPassed.Value))
            {
                CableToPassFailMap[fiber.Cable] = true;
                OnPropertyChanged(nameof(CableToPassFailMap));
            }
        }
    }

    /// <summary>
    /// Expands every cable, resets every verdict to null and forgets both the current and the
    /// testing cable.
    /// </summary>
    private void HandleTestStartedMessage(TestStartedMessage message)
    {
        // Keys are copied first so the loop does not enumerate the dictionary it writes to.
        var cables = CableToShowAllFiberResultsMap.Keys.ToList();
        currentCable = null;
        testingCable = null;
        foreach (var cable in cables)
        {
            CableToShowAllFiberResultsMap[cable] = true;
            CableToPassFailMap[cable] = null;
        }
        OnPropertyChanged(nameof(CableToShowAllFiberResultsMap));
        OnPropertyChanged(nameof(CableToPassFailMap));
    }

    /// <summary>
    /// Collapses the last measured cable and derives OverallPassed from the per-cable verdicts;
    /// currentCable is cleared afterwards so the next run has no cable to collapse.
    /// </summary>
    private void HandleFinishedStatusMessage(FinishedStatusMessage message)
    {
        if (currentCable != null)
        {
            CableToShowAllFiberResultsMap[currentCable] = false;
        }
        UpdateOverallPassed();

        OnPropertyChanged(nameof(CableToShowAllFiberResultsMap));
        currentCable = null;
    }

    /// <summary>
    /// The same reset as HandleTestStartedMessage, except that testingCable keeps its value.
    /// </summary>
    private void HandleNoTestStatusMessage(NoTestStatusMessage message)
    {
        var cables = CableToShowAllFiberResultsMap.Keys.ToList();
        currentCable = null;
        foreach (var cable in cables)
        {
            CableToShowAllFiberResultsMap[cable] = true;
            CableToPassFailMap[cable] = null;
        }
        OnPropertyChanged(nameof(CableToShowAllFiberResultsMap));
        OnPropertyChanged(nameof(CableToPassFailMap));
    }

    private void HandleTestingCableStatusMessage(TestingCableStatusMessage message)
    {
        // Stored for HandleNewTestResultMessage, which prefers fibers on this cable when names
        // repeat.
        testingCable = message.Status.Cable;
        // We don't get a new testing DUT status message when switching between reference and measurement, so clean this up the first time we get a TestingCableStatus.
        if (message.Status.MeasurementMode == EMeasurementMode.Reference)
        {
            // Only results of the listed fibers and of each fiber's listed measurement types are
            // cleared; a fiber with no entry on this cable falls back to the empty sequence and is
            // skipped.
            var results = ReferenceResults;
            foreach (var fiber in message.Status.FibersToTest)
            {
                var fiberResults = results.FirstOrDefault(fiberResultsEntry => fiberResultsEntry.Cable == message.Status.Cable
                && fiberResultsEntry.Name == fiber.Name);
                foreach (var testResult in fiberResults?.TestResults.Where(testResult => fiber.Measurements.Contains(testResult.MeasurementType)) ?? Enumerable.Empty<TestResultEntry>())
                {
                    testResult.ClearEntry();
                }
            }
        }
        else
        {
            var results = MeasurementResults;
            // In measurement mode this cable's verdict also goes back to null, so it is derived
            // again from the new readings.
            CableToPassFailMap[message.Status.Cable] = null;
            OnPropertyChanged(nameof(CableToPassFailMap));
            foreach (var fiber in message.Status.FibersToTest)
            {
                var fiberResults = results.FirstOrDefault(fiberResultsEntry => fiberResultsEntry.Cable == message.Status.Cable
                && fiberResultsEntry.Name == fiber.Name);
                foreach (var testResult in fiberResults?.TestResults.Where(testResult => fiber.Measurements.Contains(testResult.MeasurementType)) ?? Enumerable.Empty<TestResultEntry>())
                {
                    testResult.ClearEntry();
                }
            }
        }
    }

    /// <summary>
    /// Reference runs are ignored here; their entries are cleared cable by cable in
    /// HandleTestingCableStatusMessage.
    /// </summary>
    private void HandleTestingDUTStatusMessage(TestingDUTStatusMessage message)
    {
        if (message.Status.MeasurementMode == EMeasurementMode.Reference)
            return;

        var results = MeasurementResults;
        // Cables and fiber names are gathered into two separate lists, so the filter below checks
        // them independently.
        var cables = message.Status.CableTestInformation.Select(cableTestInformation => cableTestInformation.Cable).ToList();
        var fiberNames = message.Status.CableTestInformation.SelectMany(cableTestInformation => cableTestInformation.Fibers.Select(fiber => fiber.Name)).ToList();

        foreach (var cable in cables)
        {
            CableToPassFailMap[cable] = null;
        }
        OnPropertyChanged(nameof(CableToPassFailMap));

        // Every test result is cleared, whatever its type. Since cable and name are checked apart,
        // a fiber name listed under cable A also clears the entry of that name on cable B if B is
        // listed too.
        foreach (var fiberResults in results.Where(fiberResultsEntry => cables.Contains(fiberResultsEntry.Cable)
            && fiberNames.Contains(fiberResultsEntry.Name)))
        {
            foreach (var testResult in fiberResults.TestResults)
            {
                testResult.ClearEntry();
            }
        }
    }
}
