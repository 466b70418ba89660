/*
 * Boots the WPF application. It sets up logging, global exception logging, shared resources and
 * the dependency-injection container, then builds one service provider, installs it as
 * Ioc.Default, drives the first navigation and shows the main window. Many registrations are
 * factory lambdas that call Ioc.Default.GetService. They run lazily, on first request, so they
 * work only after the provider is installed at the ConfigureServices step. The presenter map and
 * navigation map are filled after that step and before the first NavigateToAsync call. A /simulate
 * argument swaps in simulated hardware services and configures one simulated device.
 */
namespace CableAssembly
{
    using CableAssembly;
    using CableAssembly.Converters;
    using CableAssembly.Models;
    using CableAssembly.Models.API;
    using CableAssembly.Models.Factories;
    using CableAssembly.Models.Legacy;
    using CableAssembly.Models.Servers;
    using CableAssembly.Models.Stations;
    using CableAssembly.Models.Testing;
    using CableAssembly.Pages;
    using CableAssembly.Pages.FirstTimeSetup;
    using CableAssembly.Passwords;
    using CableAssembly.Results;
    using CableAssembly.Services;
    using CableAssembly.Settings;
    using CableAssembly.UI;
    using CableAssembly.ViewModels;
    using CableAssembly.ViewModels.Devices;
    using CableAssembly.ViewModels.Factories;
    using CableAssembly.ViewModels.FirstTimeSetup;
    using CableAssembly.Views;
    using CommunityToolkit.Mvvm.DependencyInjection;
    using CommunityToolkit.Mvvm.Messaging;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using ModernWpf.Controls;
    using NGettext;
    using Cybevel.Core;
    using Cybevel.Core.Globalization;
    using Cybevel.Core.Localization;
    using Cybevel.Core.Logging;
    using Cybevel.Core.Markup;
    using Cybevel.Core.ModernWpf;
    using Cybevel.Core.Navigation;
    using Cybevel.Core.Presentation;
    using Cybevel.Core.Security;
    using Cybevel.Core.Services;
    using Cybevel.Core.Theming;
    using Cybevel.Core.Threading;
    using Cybevel.Core.Utility;
    using Cybevel.Core.ViewModel;
    using Cybevel.Core.WPF.Services;
    using Cybevel.Hardware.AssemblyResolvers;
    using Cybevel.Hardware.Converters;
    using Cybevel.Hardware.Devices.General;
    using Cybevel.Hardware.Devices.Polarity;
    using Cybevel.Hardware.Devices.ReturnLoss;
    using Cybevel.Hardware.Factories;
    using Cybevel.Hardware.Services;
    using Cybevel.TestPlanAutomation.Analysis;
    using Cybevel.TestPlanAutomation.Converters;
    using Cybevel.TestPlanAutomation.Factories;
    using Cybevel.TestPlanAutomation.Legacy;
    using Serilog;
    using Serilog.Events;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using TIS.Imaging.ICHardware;

    /// <summary>
    /// Holds the logger and the main window between startup and later calls. Both stay null until
    /// OnStartup assigns them. The exception handlers are attached only after logger is set, and
    /// Activate depends on startup having reached the point where mainWindow is assigned.
    /// </summary>
    public class App : Application
    {
        ILogger<App> logger;
        MainWindow mainWindow;
        /// <summary>
        /// Declared async void because WPF calls OnStartup synchronously. Control returns to WPF at
        /// the first incomplete await, and the rest of startup continues on the dispatcher. An
        /// exception thrown after that point surfaces through the dispatcher's unhandled-exception
        /// path rather than to the caller.
        /// </summary>
        protected async override void OnStartup(StartupEventArgs e)
        {
            VisaResolver.Initialize();
            base.OnStartup(e);
            // The splash image is a pack-relative resource. It is created here but shown only
            // after logging exists.
            SplashScreen splashScreen = new SplashScreen("/Images/Cybevel Splash-Small.png");

            // All persistent files sit under the machine-wide CommonApplicationData folder. Every
            // Windows user on the station therefore shares the same password file, SQL credential
            // file and print executable.
            var passwordPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cybevel", "password");
            var sqlCredentialPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cybevel", "Cable Assembly", "credential");
            var foxitPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cybevel", "Cable Assembly", "FoxitReaderPortable", "FoxitReaderPortable.exe");
            var translationDomain = "Cable Assembly";
            // Read from the entry assembly. It is written to the log at startup and later handed
            // to the settings view model factory.
            var cableAssemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
            // This list order is the order the settings view model factory receives.
            var themes = new List<EApplicationTheme>
            {
                EApplicationTheme.System,
                EApplicationTheme.Light,
                EApplicationTheme.Dark
            };

            // Every registration goes into this one collection. Additions made after
            // BuildServiceProvider would not reach the provider, so all registering must finish
            // before that call.
            ServiceCollection serviceCollection = new ServiceCollection();

            // Logging comes first so the exception handlers and every later step can write through
            // logger.
            logger = SetupLogging(serviceCollection);
            logger.LogInformation("Application started.");
            logger.LogInformation("Version: {version}", cableAssemblyVersion);

            // display splash screen.
            splashScreen.Show(true);

            // Must run before ConfigureDialogService and the notification service registration,
            // which both read this.Resources. The coreFontSize key they need comes from the
            // dictionary merged here.
            LoadResources();

            // The three handlers only write to the log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // Every type is a singleton, so each is built once on first request and the same
            // instance is shared for the application's life. Pages and view models are therefore
            // the same objects each time navigation returns to them.
            serviceCollection.AddSingleton<MainWindow>();
            serviceCollection.AddSingleton<DataGridBuilderHelper>();
            serviceCollection.AddSingleton<SettingsManager>();
            serviceCollection.AddSingleton<PasswordSourceManager>();
            serviceCollection.AddSingleton<StationsManager>();
            serviceCollection.AddSingleton<CulturesManager>();
            serviceCollection.AddSingleton<XNSFactory>();
            serviceCollection.AddSingleton<IMS12001Factory, MS12001Factory>();
            // foxitPath is captured by the lambda. The same path later goes to the settings view
            // model as printApplicationPath.
            serviceCollection.AddSingleton<LocalPrinterFactory>(serviceProvider => new LocalPrinterFactory(foxitPath));
            serviceCollection.AddSingleton<LocalExporterFactory>();
            serviceCollection.AddSingleton<SettingsViewModelFactory>();
            serviceCollection.AddSingleton<SimulatedDeviceFactory>();
            serviceCollection.AddSingleton<CatalogProviderFactory>();
            serviceCollection.AddSingleton<StationFactory>();
            serviceCollection.AddSingleton<TestBlockRunnerFactory>();
            serviceCollection.AddSingleton<CustomFieldViewModelFactory>();
            serviceCollection.AddSingleton<StationViewModelFactory>();
            serviceCollection.AddSingleton<DeviceViewModelFactory>();
            serviceCollection.AddSingleton<CableResultViewModelFactory>();
            serviceCollection.AddSingleton<CableNameFormatter>();
            serviceCollection.AddSingleton<RealTimeFiberViewModelsFactory>();
            serviceCollection.AddSingleton<OpticalPathViewModelsFactory>();
            serviceCollection.AddSingleton<RunnerStore>();
            serviceCollection.AddSingleton<ResultsBuilder>();
            serviceCollection.AddSingleton<PolarityResultsBuilder>();
            serviceCollection.AddSingleton<RealTimeBuilder>();
            serviceCollection.AddSingleton<ITest, Test>();
            serviceCollection.AddSingleton<ReferenceTracker>();
            serviceCollection.AddSingleton<Server>();
            serviceCollection.AddSingleton<Models.Legacy.MS12001Database>();
            serviceCollection.AddSingleton<TestStation>();
            serviceCollection.AddSingleton<OperationsCoordinator>();
            serviceCollection.AddSingleton<LabelsProcessor>();
            serviceCollection.AddSingleton<IHardwareResolver, HardwareResolver>();
            serviceCollection.AddSingleton<TestPlanResolver>();
            serviceCollection.AddSingleton<AdvancedSpecificationResolver>();
            serviceCollection.AddSingleton<PrinterResolver>();
            serviceCollection.AddSingleton<DUTResultsAnalyzer>();
            serviceCollection.AddSingleton<APIServer>();
            serviceCollection.AddSingleton<TestProcessor>();

            ////Cybevel.Core
            serviceCollection.AddSingleton<ICultureService, CultureService>();
            // Resolves the factory through Ioc.Default rather than the serviceProvider argument.
            // It can therefore only run after Ioc.Default.ConfigureServices, and it creates the
            // catalog for translationDomain.
            serviceCollection.AddSingleton<ICatalogProvider>(serviceProvider => Ioc.Default.GetService<CatalogProviderFactory>().CreateCatalogProvider(translationDomain));
            serviceCollection.AddSingleton<IHardwareDetectionService, HardwareDetectionService>();
            serviceCollection.AddSingleton<IRDPFactory, RDPFactory>();
            // Started with /simulate, the simulated detection and RD-P factory are registered last,
            // so they are the ones resolved, and SetupSimulatedHardware configures them.
            bool simulate = e.Args.Contains("/simulate");
            // Contains on the argument array compares whole strings with default case-sensitive
            // equality. Only an argument exactly equal to /simulate turns simulation on.
            if (simulate)
            {
                serviceCollection.AddSingleton<IHardwareDetectionService, SimulatedHardwareDetectionService>();
                serviceCollection.AddSingleton<IRDPFactory, SimulatedRDPFactory>();
            }
            serviceCollection.AddSingleton<RDSPCameraValidator>();
            // Unlike the lambda registrations, this instance is constructed immediately, while
            // registering.
            serviceCollection.AddSingleton<ISaveService>(new SaveService(translationDomain));
            // Passes the application's resource dictionary to the service, so this registration
            // also depends on LoadResources. The region name "application" matches the one the
            // presenter map gives to the main window.
            serviceCollection.AddSingleton<INotificationService, WPFNotificationService>(serviceProvider => new WPFNotificationService(this.Resources, "application"));
            serviceCollection.AddSingleton<ILoggingService, LoggingService>();
            serviceCollection.AddSingleton<IBarcodeService, BarcodeService>();
            serviceCollection.AddSingleton<FilePasswordServiceFactory>();
            // The password path is captured for the factory. The service is built only when first
            // requested, not during registration.
            serviceCollection.AddSingleton<IPasswordService>(serviceProvider => Ioc.Default.GetService<FilePasswordServiceFactory>().CreateFilePasswordService(passwordPath));
            serviceCollection.AddSingleton<ISqlCredentialService>(serviceProvider => new FileSqlCredentialService(sqlCredentialPath));
            serviceCollection.AddSingleton<IFileAndFolderSelectionService, WindowsAPIFileAndFolderSelectionService>();
            serviceCollection.AddSingleton<WebView2XNSLoginService>();
            serviceCollection.AddSingleton<IThemeService, ModernWpfThemeService>();
            serviceCollection.AddSingleton<ISynchronizationService, WPFSynchronizationService>();
            serviceCollection.AddSingleton<IPromptingService, PromptingService>();
            serviceCollection.AddSingleton<Cybevel.TestPlanAutomation.Factories.ConverterFactory>();
            // The service type is inferred from the factory method's return type, so consumers
            // request that converter type directly.
            serviceCollection.AddSingleton(serviceProvider => Ioc.Default.GetService<Cybevel.TestPlanAutomation.Factories.ConverterFactory>().CreateTestBlockActionToStringConverter());
            serviceCollection.AddSingleton<Cybevel.Hardware.Factories.ConverterFactory>();
            serviceCollection.AddSingleton(serviceProvider => Ioc.Default.GetService<Cybevel.Hardware.Factories.ConverterFactory>().CreateFiberTypeToStringConverter());
            ConfigureDialogService(serviceCollection);
            // This is the first await, so OnStartup yields to WPF here while the WebView2
            // environment is created.
            await SetupWebView(serviceCollection, logger);
            SetupPasswordTags(serviceCollection);

            ////Cybevel.Core.Messaging
            serviceCollection.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);

            SetupPages(serviceCollection);

            // themes, foxitPath and the version are captured by the settings view model's factory
            // lambda.
            SetupViewModels(themes, foxitPath, cableAssemblyVersion, serviceCollection);

            ////Cybevel.Core.Navigation

            serviceCollection.AddSingleton<INavigationService, NavigationService<WindowedControl>>();
            serviceCollection.AddSingleton<INavigationMap<WindowedControl>, NavigationMap<WindowedControl>>();

            ////Cybevel.Core.Presentation

            serviceCollection.AddSingleton<IPresenterMap<WindowedControl>>(new PresenterMap<WindowedControl>("application"));

            // Builds the single provider and installs it globally; from here every Ioc.Default
            // lambda above can run. Ioc.Default accepts configuration only once, so this call must
            // happen a single time.
            Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());
            if (simulate)
            {
                // Runs only after the provider exists, because it resolves the simulated services
                // and casts them.
                SetupSimulatedHardware();
            }

            // Points GetTextExtension at the catalog provider before the pages are first resolved
            // in SetupNavigationMap below.
            GetTextExtension.Configure(Ioc.Default.GetService<ICatalogProvider>());
            // Both maps must be filled before the first NavigateToAsync. Resolving pages and view
            // models inside them constructs those singletons now.
            SetupPresenterMap(serviceCollection);
            SetupNavigationMap();

            var navigationService = Ioc.Default.GetService<INavigationService>();
            // Fills four regions in order. realtime and test get the placeholder, application gets
            // the startup view, and default gets the test view. Each name matches a host
            // registered in SetupPresenterMap.
            await navigationService.NavigateToAsync<PlaceholderViewModel>("realtime");
            await navigationService.NavigateToAsync<StartupViewModel>("application");
            await navigationService.NavigateToAsync<PlaceholderViewModel>("test");
            await navigationService.NavigateToAsync<TestViewModel>("default");
            // Resolves the label processor and the API server so they are constructed now rather
            // than on first use.
            InstantiateModel();

            //Cybevel.Core.Notification
            var notificationService = Ioc.Default.GetService<INotificationService>();

            //load settings.
            await Ioc.Default.GetService<SettingsManager>().LoadApplicationSettingsAsync();

            // MainWindow was already constructed by SetupPresenterMap, so this returns that same
            // instance, now after settings have loaded.
            mainWindow = Ioc.Default.GetService<MainWindow>();
            // show the main window.
            mainWindow.Show();

            // Notifications start as the last startup step, after the window is visible.
            await notificationService.StartNotificationServiceAsync();
        }

        /// <summary>
        /// Brings the main window forward. It restores a minimized window first, because activation
        /// alone leaves a minimized window minimized. mainWindow is assigned only near the end of
        /// OnStartup, so a call before that throws NullReferenceException.
        /// </summary>
        public void Activate()
        {
            if (mainWindow.WindowState == WindowState.Minimized)
                mainWindow.WindowState = WindowState.Normal;

            mainWindow.Activate();
        }

        /// <summary>
        /// Pairs each view model with the page shown for it, so every view model passed to
        /// NavigateToAsync needs an entry here.
        /// </summary>
        private void SetupNavigationMap()
        {
            var navigationMap = Ioc.Default.GetService<INavigationMap<WindowedControl>>();
            //Cybevel.Core.ViewModel.IViewModel -> Cybevel.Core.Presentation.WindowedControl

            navigationMap.Add(Ioc.Default.GetService<StartupViewModel>(), Ioc.Default.GetService<StartupPage>());

            navigationMap.Add(Ioc.Default.GetService<FirstTimeServerViewModel>(), Ioc.Default.GetService<FirstTimeServerPage>());
            navigationMap.Add(Ioc.Default.GetService<FirstTimeStationViewModel>(), Ioc.Default.GetService<FirstTimeStationPage>());

            navigationMap.Add(Ioc.Default.GetService<ApplicationViewModel>(), Ioc.Default.GetService<ApplicationPage>());

            navigationMap.Add(Ioc.Default.GetService<PlaceholderViewModel>(), Ioc.Default.GetService<PlaceholderPage>());

            navigationMap.Add(Ioc.Default.GetService<TestViewModel>(), Ioc.Default.GetService<TestPage>());
            navigationMap.Add(Ioc.Default.GetService<SelectTestPlanViewModel>(), Ioc.Default.GetService<SelectTestPlanPage>());
            navigationMap.Add(Ioc.Default.GetService<SelectTestViewModel>(), Ioc.Default.GetService<SelectTestPage>());
            navigationMap.Add(Ioc.Default.GetService<RunTestViewModel>(), Ioc.Default.GetService<RunTestPage>());

            navigationMap.Add(Ioc.Default.GetService<RealTimeViewModel>(), Ioc.Default.GetService<RealTimePage>());
            navigationMap.Add(Ioc.Default.GetService<LogsViewModel>(), Ioc.Default.GetService<LogsPage>());
            navigationMap.Add(Ioc.Default.GetService<ServerViewModel>(), Ioc.Default.GetService<ServerPage>());
            navigationMap.Add(Ioc.Default.GetService<SettingsViewModel>(), Ioc.Default.GetService<SettingsPage>());
        }

        /// <summary>
        /// Names the hosts that navigation can fill. The main window hosts application, TestPage
        /// hosts test, RunTestPage hosts realtime and ApplicationPage hosts default. The same names
        /// are used by the NavigateToAsync calls in OnStartup.
        /// </summary>
        private void SetupPresenterMap(ServiceCollection serviceCollection)
        {
            var presenterMap = Ioc.Default.GetService<IPresenterMap<WindowedControl>>();

            presenterMap.Add(Ioc.Default.GetService<MainWindow>(), "application");
            presenterMap.Add(Ioc.Default.GetService<TestPage>(), "test");
            presenterMap.Add(Ioc.Default.GetService<RunTestPage>(), "realtime");
            presenterMap.Add(Ioc.Default.GetService<ApplicationPage>(), "default");
        }

        /// <summary>
        /// Registers the view models as singletons. SettingsViewModel alone needs startup values,
        /// so it is built by its factory with the theme list, print path and version.
        /// </summary>
        private void SetupViewModels(List<EApplicationTheme> themes, string printApplicationPath, Version cableAssemblyVersion, ServiceCollection serviceCollection)
        {
            ////Cybevel.Core.ViewModel
            serviceCollection.AddSingleton<StartupViewModel>();
            serviceCollection.AddSingleton<FirstTimeServerViewModel>();
            serviceCollection.AddSingleton<FirstTimeStationViewModel>();
            serviceCollection.AddSingleton<ApplicationViewModel>();
            serviceCollection.AddSingleton<UserViewModel>();
            serviceCollection.AddSingleton<PlaceholderViewModel>();

            serviceCollection.AddSingleton<TestViewModel>();
            serviceCollection.AddSingleton<SelectTestPlanViewModel>();
            serviceCollection.AddSingleton<SelectTestViewModel>();
            serviceCollection.AddSingleton<RunTestViewModel>();
            serviceCollection.AddSingleton<RunMeasurementTestViewModel>();
            serviceCollection.AddSingleton<RunPolarityTestViewModel>();
            serviceCollection.AddSingleton<PolarityResultsViewModel>();
            serviceCollection.AddSingleton<ResultsViewModel>();
            serviceCollection.AddSingleton<LabelsViewModel>();
            serviceCollection.AddSingleton<FiberMappingViewModel>();
            serviceCollection.AddSingleton<PreTestRealTimeViewModel>();
            serviceCollection.AddSingleton<RealTimeViewModel>();
            serviceCollection.AddSingleton<LogsViewModel>();
            serviceCollection.AddSingleton<ServerViewModel>();
            serviceCollection.AddSingleton<SettingsViewModel>(serviceProvider => Ioc.Default.GetService<SettingsViewModelFactory>().CreateSettingsViewModel(themes, printApplicationPath, cableAssemblyVersion));
            serviceCollection.AddSingleton<NewServerViewModel>();
            serviceCollection.AddSingleton<NewDatabaseViewModel>();
            serviceCollection.AddSingleton<StationSelectionViewModel>();
            serviceCollection.AddSingleton<CulturesViewModel>();
            serviceCollection.AddSingleton<PrinterSelectionFactory>();
        }

        /// <summary>
        /// Registers pages as singletons, so each page object is reused every time it is shown.
        /// </summary>
        private void SetupPages(ServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<StartupPage>();
            serviceCollection.AddSingleton<FirstTimeLoginPage>();
            serviceCollection.AddSingleton<FirstTimeServerPage>();
            serviceCollection.AddSingleton<FirstTimeStationPage>();
            serviceCollection.AddSingleton<ApplicationPage>();
            serviceCollection.AddSingleton<PlaceholderPage>();
            serviceCollection.AddSingleton<TestPage>();
            serviceCollection.AddSingleton<SelectTestPlanPage>();
            serviceCollection.AddSingleton<SelectTestPage>();
            serviceCollection.AddSingleton<RunTestPage>();
            serviceCollection.AddSingleton<RunTestViewFactory>();
            serviceCollection.AddSingleton<RealTimePage>();
            serviceCollection.AddSingleton<LogsPage>();
            serviceCollection.AddSingleton<ServerPage>();
            // The lambda returns the ServerPage singleton, so ITokenHandler resolves to that same
            // page instance rather than a new object.
            serviceCollection.AddSingleton<ITokenHandler>(serviceProvider => Ioc.Default.GetService<ServerPage>());
            serviceCollection.AddSingleton<SettingsPage>();
        }

        /// <summary>
        /// Registers each tag type as a ready instance carrying one fixed key string. A consumer
        /// picks a key by requesting the tag type.
        /// </summary>
        private void SetupPasswordTags(ServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<LoginPasswordTag>(new LoginPasswordTag("login"));
            serviceCollection.AddSingleton<DatabasePasswordTag>(new DatabasePasswordTag("ms12001"));
            serviceCollection.AddSingleton<NewServerPasswordTag>(new NewServerPasswordTag("newServer"));
        }

        /// <summary>
        /// Configures the simulated services registered under /simulate. The casts succeed only
        /// because the simulated registrations came last. Without /simulate they would throw
        /// InvalidCastException, which is why OnStartup calls this only when simulate is set.
        /// </summary>
        private void SetupSimulatedHardware()
        {
            var hardwareDetectionService = (SimulatedHardwareDetectionService)Ioc.Default.GetService<IHardwareDetectionService>();
            var rdFactory = (SimulatedRDPFactory)Ioc.Default.GetService<IRDPFactory>();
            var deviceFactory = Ioc.Default.GetService<SimulatedDeviceFactory>();

            rdFactory.ConfigureRDSPCreation(true);
            rdFactory.ConfigureFailureChance(50);

            // Supplies two mapping lists, each holding 1 through 24 in order. The element type is
            // nullable int, though no entry here is null.
            rdFactory.ConfigureMappings(new List<IEnumerable<int?>>
            {
                new List<int?>{1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24},
                new List<int?>{1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24}
            });

            // Builds one simulated device from fixed identity and capability values; the calls
            // below adjust its readings.
            var rlm = deviceFactory.CreateSimulatedRLM(
                "12345678",
                new List<int> { 1310, 1490, 1550, 1625 },
                2,
                new List<int> { 2, 24, 24 },
                new Cybevel.Version("02.03.00"),
                EFiberType.TbareSM,
                ECoreSize.Size_9,
                ERLMModel.RF460);
            rlm.ConfigureLength(3.0, 3.15);
            rlm.ConfigureRLa(80, 90);
            // The query text ends with Environment.NewLine, so the registered query carries the
            // platform line terminator.
            rlm.ConfigureQueryResponses(new List<QueryResponsePair>
            {
                new QueryResponsePair($"DUT:CON:TYPE?{Environment.NewLine}", $"-113,\"Undefined header\"")
            });

            // Hands the configured device to the simulated detection service.
            hardwareDetectionService.ConfigureDevices(new List<IDevice>
            {
                rlm               
            });
        }

        /// <summary>
        /// Creates the WebView2 environment with its user data under the shared application folder.
        /// A failure is only logged as a warning, and the variable then stays at its default null.
        /// </summary>
        private async Task SetupWebView(ServiceCollection serviceCollection, ILogger<App> logger)
        {
            var userDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cybevel", "Cable Assembly");
            var environment = default(Microsoft.Web.WebView2.Core.CoreWebView2Environment);
            try
            {
                environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(userDataFolder: userDataFolder);
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Failed to create WebView2 environment.");
            }
            // The lambda captures the environment created above, so every consumer gets that one
            // object, or null if creation failed.
            serviceCollection.AddSingleton(serviceProvider => environment);
            serviceCollection.AddSingleton<WebViewHelper>();
        }

        /// <summary>
        /// Creates one dialog service and registers that same instance under both interfaces, so
        /// the font size set here applies through either. The cast unboxes coreFontSize as double
        /// and throws if the key is missing or holds another type.
        /// </summary>
        private void ConfigureDialogService(ServiceCollection serviceCollection)
        {
            var dialogService = new ModernWpfDialogService();
            dialogService.SetFontSize((double)this.Resources["coreFontSize"]);
            serviceCollection.AddSingleton<IDialogService>(dialogService);
            serviceCollection.AddSingleton<IWpfDialogService>(dialogService);
        }

        /// <summary>
        /// Sets Serilog's global logger to a daily rolling file that records Debug and above. Each
        /// file is capped at 1024 * 1024 * 1024 = 1,073,741,824 bytes. AddSerilog with no logger
        /// argument routes the container's ILogger&lt;T&gt; instances to that global logger. The
        /// returned logger comes from a separate SerilogLoggerFactory that also writes through
        /// Log.Logger, which gives App a logger before the provider exists.
        /// </summary>
        private ILogger<App> SetupLogging(ServiceCollection serviceCollection)
        {
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cybevel", "Cable Assembly", "Cable Assembly-log.txt"), fileSizeLimitBytes: 1024 * 1024 * 1024, rollingInterval: RollingInterval.Day)
                .MinimumLevel.Debug()
                .CreateLogger();
            serviceCollection.AddLogging(builder =>
            {
                builder.AddSerilog();
            });

            return new Serilog.Extensions.Logging.SerilogLoggerFactory().CreateLogger<App>();
        }

        /// <summary>
        /// The resolved instances are discarded; only their construction matters here.
        /// </summary>
        private void InstantiateModel()
        {
            Ioc.Default.GetService<LabelsProcessor>();
            Ioc.Default.GetService<APIServer>();
        }

        /// <summary>
        /// ExceptionObject is cast with as. If a non-Exception object was thrown, the entry is
        /// logged with a null exception and only the message.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.LogCritical(e.ExceptionObject as Exception, "Critical error- Unhandled domain exception.");
        }

        /// <summary>
        /// Handled is left unchanged, so after logging, WPF's default handling of the exception
        /// still runs.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            logger.LogCritical(e.Exception, "Critical error- Unhandled dispatcher exception.");
        }

        /// <summary>
        /// SetObserved is not called, so the runtime's default treatment of the unobserved
        /// exception is unchanged.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.LogCritical(e.Exception, "Critical error - Unobserved task exception.");
        }

        /// <summary>
        /// Loads ApplicationResources.xaml from the assembly named Cable Assembly by a relative
        /// pack URI. Merging it into the application resources lets keyed lookups such as
        /// coreFontSize find its entries.
        /// </summary>
        private void LoadResources()
        {
            var dictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/Cable Assembly;component/ApplicationResources.xaml", UriKind.Relative));
            Current.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
