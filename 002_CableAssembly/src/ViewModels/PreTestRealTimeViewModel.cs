/*
 * Shows live readings for a fiber before the test, filled from messenger traffic while active.
 * ActivateAsync registers for real-time results and status messages, builds the readings table
 * from the test block and clears every reading. A status message clears the readings again, takes
 * the reported fiber as current and rebuilds the fiber choices. Each result message writes a
 * single reading. Fiber, FiberFailed, AvailableFibers and the fiber factory are inherited from
 * RealTimeViewModelBase.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.Status;
using CableAssembly.Models.Testing;
using CableAssembly.Results;
using CableAssembly.ViewModels.Factories;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Windows;

namespace CableAssembly.ViewModels;
internal class PreTestRealTimeViewModel : RealTimeViewModelBase, IActivateableTestViewModel
{
    private readonly RealTimeBuilder realTimeBuilder;
    private List<FiberReadingsEntry> realTimeData;

    public PreTestRealTimeViewModel(ITest test, RealTimeBuilder realTimeBuilder, RealTimeFiberViewModelsFactory realTimeFiberViewModelsFactory)   
        : base(test, realTimeFiberViewModelsFactory)
    {
        this.realTimeBuilder = realTimeBuilder;
    }

    public override string Name => "Pre Test Real Time";

    public List<FiberReadingsEntry> RealTimeData
    {
        get => realTimeData;
        private set => SetProperty(ref realTimeData, value);
    }

    public Task ActivateAsync(TestBlock testBlock)
    {
        Messenger.Register<PreTestRealTimeViewModel, NewRealTimeResultMessage>(this, (r,m) => r.HandleNewRealTimeResultMessage(m));
        Messenger.Register<PreTestRealTimeViewModel, RealTimeStatusMessage>(this, (r,m) => r.HandleRealTimeStatusMessage(m));

        if (testBlock != null)
        {
            RealTimeData = realTimeBuilder.BuildPreTestFiberRealTimeEntry(testBlock);
        }
        // Runs even when the block is null, so RealTimeData must already hold entries from an
        // earlier activation or the loop throws.
        ClearRealTimeData();
        return Task.CompletedTask;
    }

    public Task InactivateAsync()
    {
        Messenger.Unregister<NewRealTimeResultMessage>(this);
        Messenger.Unregister<RealTimeStatusMessage>(this);
        return Task.CompletedTask;
    }

    private void ClearRealTimeData()
    {
        foreach (var result in RealTimeData)
        {
            // Every reading of every fiber entry is reset, not only those of the current fiber.
            foreach (var reading in result.Readings)
            {
                reading.ClearEntry();
            }
        }
    }
    private void HandleRealTimeStatusMessage(RealTimeStatusMessage message)
    {
        // Readings are cleared before the fiber switches, so values from the previous fiber are
        // not shown for the new one.
        ClearRealTimeData();

        Fiber = message.Status.Fiber;
        FiberFailed = false;
        // The choices are rebuilt from the fibers the status reports as available, with the
        // reported fiber passed in as the current one.
        AvailableFibers = realTimeFiberViewModelsFactory.CreateRealTimeFiberViewModels(message.Status.AvailableFibers, message.Status.Fiber, new List<string>());
    }
    private void HandleNewRealTimeResultMessage(NewRealTimeResultMessage message)
    {
        // Only the first fiber entry is updated. Length readings match on type alone,
        // other types also need the same wavelength; First throws when nothing matches.
        var result = RealTimeData.First().Readings.First(readingEntry => (message.Result.MeasurementType == EMeasurementType.Length || readingEntry.Wavelength == message.Result.Wavelength) && readingEntry.MeasurementType == message.Result.MeasurementType);
        result.SetReading(message.Result.Reading);
    }
}
