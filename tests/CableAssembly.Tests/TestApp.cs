using CableAssembly.Converters;
using CableAssembly.Messages.Labels;
using CableAssembly.Messages.Status;
using CableAssembly.Models;
using CableAssembly.Models.API;
using CableAssembly.Models.Factories;
using CableAssembly.Models.Legacy;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;
using CableAssembly.Results;
using CableAssembly.Services;
using CableAssembly.Settings;
using CableAssembly.ViewModels;
using CableAssembly.ViewModels.Devices;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Globalization;
using Cybevel.Core.Logging;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.Theming;
using Cybevel.Core.Threading;
using Cybevel.Core.Utility;
using Cybevel.Core.ViewModel;
using Cybevel.Hardware.Services;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace CableAssembly.Tests;

/// <summary>
/// The app's models and view models wired as <c>App.OnStartup</c> wires them, with small fakes for the WPF services,
/// on the app's messenger (<see cref="WeakReferenceMessenger.Default"/>, which its view models use). It keeps every
/// message of the types it is told to listen to. Disposing it drops every registration of the messenger.
/// </summary>
internal sealed class TestApp : IDisposable
{
    private readonly ServiceProvider provider;

    private readonly object @operator = new();

    private readonly object labels = new();

    private int labelsInProgress;

    /// <param name="rdpFactory">The RD-P factory, by default the app's, which finds no camera.</param>
    public TestApp(IRDPFactory? rdpFactory = null)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<SettingsManager>();
        services.AddSingleton<StationsManager>();
        services.AddSingleton<XNSFactory>();
        services.AddSingleton<IMS12001Factory, MS12001Factory>();
        services.AddSingleton<ISqlCredentialService>(new FileSqlCredentialService(Path.Combine(Path.GetTempPath(), "cable-assembly-tests-credential")));
        services.AddSingleton(new LocalPrinterFactory(string.Empty));
        services.AddSingleton<LocalExporterFactory>();
        services.AddSingleton<CatalogProviderFactory>();
        services.AddSingleton<StationFactory>();
        services.AddSingleton<TestBlockRunnerFactory>();
        services.AddSingleton<CustomFieldViewModelFactory>();
        services.AddSingleton<DeviceViewModelFactory>();
        services.AddSingleton<CableResultViewModelFactory>();
        services.AddSingleton<CableNameFormatter>();
        services.AddSingleton<RealTimeFiberViewModelsFactory>();
        services.AddSingleton<OpticalPathViewModelsFactory>();
        services.AddSingleton<RunnerStore>();
        services.AddSingleton<ResultsBuilder>();
        services.AddSingleton<PolarityResultsBuilder>();
        services.AddSingleton<RealTimeBuilder>();
        services.AddSingleton<ITest, Test>();
        services.AddSingleton<ReferenceTracker>();
        services.AddSingleton<Server>();
        services.AddSingleton<Models.Legacy.MS12001Database>();
        services.AddSingleton<TestStation>();
        services.AddSingleton<OperationsCoordinator>();
        services.AddSingleton<LabelsProcessor>();
        services.AddSingleton<IHardwareResolver, HardwareResolver>();
        services.AddSingleton<TestPlanResolver>();
        services.AddSingleton<AdvancedSpecificationResolver>();
        services.AddSingleton<PrinterResolver>();
        services.AddSingleton<DUTResultsAnalyzer>();
        services.AddSingleton<APIServer>();
        services.AddSingleton<TestProcessor>();
        services.AddSingleton<ICultureService, CultureService>();
        services.AddSingleton(provider => provider.GetRequiredService<CatalogProviderFactory>().CreateCatalogProvider("Cable Assembly"));
        // The simulated detection of App.SetupSimulatedHardware: it finds what a test gives it, by default nothing.
        services.AddSingleton<IHardwareDetectionService>(Detection);
        services.AddSingleton(rdpFactory ?? new RDPFactory());
        services.AddSingleton<RDSPCameraValidator>();
        services.AddSingleton<ILoggingService, LoggingService>();
        services.AddSingleton<IPromptingService, PromptingService>();
        services.AddSingleton<Cybevel.TestPlanAutomation.Factories.ConverterFactory>();
        services.AddSingleton(provider => provider.GetRequiredService<Cybevel.TestPlanAutomation.Factories.ConverterFactory>().CreateTestBlockActionToStringConverter());
        services.AddSingleton<Cybevel.Hardware.Factories.ConverterFactory>();
        services.AddSingleton(provider => provider.GetRequiredService<Cybevel.Hardware.Factories.ConverterFactory>().CreateFiberTypeToStringConverter());
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
        services.AddSingleton<TestViewModel>();
        services.AddSingleton<RunTestViewModel>();
        services.AddSingleton<RunMeasurementTestViewModel>();
        services.AddSingleton<RunPolarityTestViewModel>();
        services.AddSingleton<PolarityResultsViewModel>();
        services.AddSingleton<ResultsViewModel>();
        services.AddSingleton<LabelsViewModel>();
        services.AddSingleton<FiberMappingViewModel>();
        services.AddSingleton<PreTestRealTimeViewModel>();
        services.AddSingleton<RealTimeViewModel>();

        // The WPF services: fakes of the stand-ins' interfaces. IWpfDialogService needs PresentationCore and the theme
        // service is used only at start-up, so neither is there.
        services.AddSingleton<IWpfDialogService>(_ => null!);
        services.AddSingleton<IThemeService>(_ => null!);
        services.AddSingleton<IDialogService>(Dialogs);
        services.AddSingleton<INavigationService, Navigation>();
        services.AddSingleton<INotificationService, Notifications>();
        services.AddSingleton<ISynchronizationService, Synchronization>();
        services.AddSingleton<ISaveService>(Saved);
        services.AddSingleton<IFileAndFolderSelectionService>(Folders);
        provider = services.BuildServiceProvider();

        // StationsManager.SetupLocalStation resolves the printer through System.Printing, which Linux lacks: the
        // local station is set up without one.
        LocalStationOf(Get<StationsManager>()) = Get<StationFactory>().CreateLocalStation();
        // The labels of a finished test are made on their own: disposing waits for them, so they reach no later test.
        WeakReferenceMessenger.Default.Register<LabelsProcessingStartedMessage>(labels, (_, _) => Interlocked.Increment(ref labelsInProgress));
        WeakReferenceMessenger.Default.Register<LabelsProcessingFinishedMessage>(labels, (_, _) => Interlocked.Decrement(ref labelsInProgress));
        // As SetupNavigationMap and InstantiateModel (the API server only where it is tested).
        Get<TestViewModel>();
        Get<RunTestViewModel>();
        Get<LabelsProcessor>();
    }

    public SimulatedHardwareDetectionService Detection { get; } = new SimulatedHardwareDetectionService();

    public Dialogs Dialogs { get; } = new Dialogs();

    public SaveService Saved { get; } = new SaveService();

    public FolderSelection Folders { get; } = new FolderSelection();

    public List<object> Messages { get; } = [];

    public T Get<T>() where T : notnull => provider.GetRequiredService<T>();

    public ITest Test => Get<ITest>();

    public LocalStation LocalStation => LocalStationOf(Get<StationsManager>());

    public List<T> Received<T>()
    {
        lock (Messages)
        {
            return Messages.OfType<T>().ToList();
        }
    }

    public void Listen<T>() where T : class
    {
        WeakReferenceMessenger.Default.Register<TestApp, T>(this, (app, message) =>
        {
            lock (app.Messages)
            {
                app.Messages.Add(message);
            }
        });
    }

    /// <summary>
    /// Plays the operator at the run page's real-time view: answers waiting for start and paused, and finished unless
    /// Next DUT is to end it, with the first of Start, Continue and End that the status offers.
    /// </summary>
    public void Operate(bool endFinishedTests = true)
    {
        Answer<WaitingForStartStatusMessage>(message => message.Status);
        Answer<PausedStatusMessage>(message => message.Status);
        if (endFinishedTests)
        {
            Answer<FinishedStatusMessage>(message => message.Status);
        }
    }

    private void Answer<T>(Func<T, ITestBlockStatus> status) where T : class
    {
        ETestBlockAction[] answers = [ETestBlockAction.Start, ETestBlockAction.Continue, ETestBlockAction.End];
        WeakReferenceMessenger.Default.Register<T>(@operator, (_, message) =>
            Test.PerformAction(new TestBlockAction(answers.First(status(message).AvailableActions.Contains))));
    }

    /// <summary>
    /// Connects to the XNS stand-in as the app does at start-up, and chooses station A.
    /// </summary>
    public async Task ConnectAndChooseStationAAsync()
    {
        await Get<OperationsCoordinator>().SetServerAsync(IPAddress.Loopback, false);
        await Get<TestStation>().SetStationAsync(Get<StationsManager>().Stations.Single(station => station.Name == "Station A"));
    }

    /// <summary>
    /// Waits up to 30 s for something the app does on another thread.
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        for (int wait = 0; !condition(); wait += 20)
        {
            Assert.True(wait < 30000, "The app did not get there in 30 s.");
            await Task.Delay(20);
        }
    }

    public void Dispose()
    {
        SpinWait.SpinUntil(() => Volatile.Read(ref labelsInProgress) == 0, 30000);
        provider.Dispose();
        WeakReferenceMessenger.Default.Reset();
    }

    [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "localStation")]
    private static extern ref LocalStation LocalStationOf(StationsManager stationsManager);
}

internal sealed class Dialogs : IDialogService
{
    public List<string> Shown { get; } = [];

    public Task ShowErrorAsync(string message, string title = "") => Show(message);

    public Task<int> ShowErrorAsync(string message, List<string> actions, string title = "") => Show(message);

    public Task ShowErrorAsync(Exception exception, string title = "") => Show(exception.Message);

    public Task<int> ShowErrorAsync(Exception exception, List<string> actions, string title = "") => Show(exception.Message);

    public Task ShowMessageAsync(string message, string title = "") => Show(message);

    public Task<int> ShowMessageAsync(string message, List<string> actions, string title = "", List<MessageHyperlink>? hyperlinks = null) => Show(message);

    /// <summary>
    /// Keeps the message and chooses the first action.
    /// </summary>
    private Task<int> Show(string message)
    {
        lock (Shown)
        {
            Shown.Add(message);
        }

        return Task.FromResult(0);
    }
}

internal sealed class Navigation : INavigationService
{
    public Task NavigateToAsync<TViewModel>(string tag = "default") where TViewModel : IViewModel => Task.CompletedTask;

    public Task NavigateToAsync(IViewModel viewModel, string tag = "default") => Task.CompletedTask;

    public Task GoBackAsync(string tag = "default") => Task.CompletedTask;

    public bool CanGoBack(string tag = "default") => false;
}

internal sealed class Notifications : INotificationService
{
    public Task<bool> NotifyAsync(ENotificationLevel level, string title, string message) => Task.FromResult(true);

    public Task StartNotificationServiceAsync() => Task.CompletedTask;
}

/// <summary>
/// There is no UI thread: the work runs where it is asked for.
/// </summary>
internal sealed class Synchronization : ISynchronizationService
{
    public Task RunAsync(Func<Task> action) => action();

    public Task<T> RunAsync<T>(Func<Task<T>> action) => action();
}

/// <summary>
/// Keeps the saved settings in memory, as JSON.
/// </summary>
internal sealed class SaveService : ISaveService
{
    private readonly Dictionary<(string, EScope), string> saved = [];

    public bool Exists(string tag, EScope scope) => saved.ContainsKey((tag, scope));

    public T Load<T>(string tag, EScope scope) => JsonSerializer.Deserialize<T>(saved[(tag, scope)])!;

    public Task Save<T>(T value, string tag, EScope scope)
    {
        saved[(tag, scope)] = JsonSerializer.Serialize(value);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Answers each folder picker with the next of the folders it is given.
/// </summary>
internal sealed class FolderSelection : IFileAndFolderSelectionService
{
    public Queue<string> Folders { get; } = [];

    public FileAndFolderSelectionResult SelectFolder(string title) => Result(true, Folders.Dequeue());

    [UnsafeAccessor(UnsafeAccessorKind.Constructor)]
    private static extern FileAndFolderSelectionResult Result(bool fileOrFolderSelected, string path);
}
