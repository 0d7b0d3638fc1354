/*
 * Drives the main shell window of the cash application, and also watches PC/SC smart-card readers.
 * Navigation commands resolve a module view model from the container and show its view in the main
 * content region cached in _region. Aggregator events set the menu check flags, the window state
 * and the license text. The constructor only wires those events. Reader monitoring starts when
 * TerminalServiceLoadedEvent runs WindowLoadedExecute, which links RefreshReaderListCommand to
 * reader enumeration and per-reader monitoring. Card insert and remove events go to the aggregator
 * and to the controller's active view model. Initialize or ManuelInitialize also resolves the
 * authentication service that the settings command reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Contracts.ContentServices.AutoBallCard;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Blacklist;
using Contracts.ContentServices.CardBack;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.CustomerBase;
using Contracts.ContentServices.Import;
using Contracts.ContentServices.Statistics;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Enums;
using Contracts.Events;
using Contracts.Helpers;
using Contracts.Prism;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using MongoDB.Entities;
using Microsoft.Extensions.Configuration;
using PCSC;
using PCSC.Monitoring;
using PCSC.Reactive;
using PCSC.Reactive.Events;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using SC_Cash.Strings;

namespace SC_Cash.ViewModels;

public class MainWindowViewModel : ViewModelBase, IDisposable
{
    private readonly IEventAggregator eventAggregator;
    private readonly IRegionManager regionManager;
    private readonly IContainerProvider containerProvider;
    private readonly IDialogService dialogService;
    private readonly IController appController;
    private readonly IContextFactory contextFactory;
    private readonly IMonitorFactory monitorFactory;
    private readonly IDeviceMonitorFactory deviceMonitorFactory;
    private readonly IConfigurationRoot configuration;
    private readonly IDebugServices debugServices;
    /// <summary>
    /// Monitor subscription for the current reader set; SubscribeToReaderEvents disposes and
    /// replaces it on every refresh.
    /// </summary>
    private IDisposable subscription;
    /// <summary>
    /// Attach/detach monitor for all readers, created once per WindowLoadedExecute call and
    /// released only by Dispose.
    /// </summary>
    private IDisposable subscriptionDeviceMonitor;
    /// <summary>
    /// Null until InitAuthentificationService runs; Initialize and ManuelInitialize check it so the
    /// service is resolved only once.
    /// </summary>
    private IAuthenticationService authenticationService;
    /// <summary>
    /// Owns the two collections, the two reactive commands and the refresh and clear pipelines;
    /// PerformDisposing swaps in a fresh instance after disposing it.
    /// </summary>
    private CompositeDisposable disposables = new CompositeDisposable();
    private DelegateCommand minimizeWindowCommand;
    private DelegateCommand maximizeWindowCommand;
    private DelegateCommand closeWindowCommand;
    private DelegateCommand showLoginCommand;
    private const int SW_MINIMIZED = 2;
    private int hWnd;
    private WindowState windowState = WindowState.Normal;
    private bool navigationIsEnabled;
    private string softwareVersion;
    private string licenseKey;
    private string readerName;
    private object contentAnimation;
    private bool cashIsChecked;
    private bool loginIsChecked;
    private ICommand showCashModuleCommand;
    private ICommand showCardBackModuleCommand;
    private ICommand showCustomerBaseModuleCommand;
    private ICommand showSettingsModuleCommand;
    private ICommand showBlacklistModuleCommand;
    private ICommand showStatisticModuleCommand;
    private ICommand showAutoBallCardModuleCommand;
    private ICommand showDataImportMenuCommand;
    private DelegateCommand windowStateChangedCommand;
    private bool customerBaseIsChecked;
    private ITerminalService terminalService;
    /// <summary>
    /// Main content region, assigned by Initialize and by most show commands; the cash, data import
    /// and ManuelInitialize paths only read it, so one of those assignments must have happened
    /// first.
    /// </summary>
    private IRegion _region;
    private DelegateCommand windowLoadedCommand;

    public MainWindowViewModel(IEventAggregator eventAggregator,
        IRegionManager regionManager,
        IContainerProvider containerProvider,
        IDialogService dialogService,
        IController appController,
        IContextFactory contextFactory,
        IMonitorFactory monitorFactory,
        IDeviceMonitorFactory deviceMonitorFactory,
        IConfigurationRoot configuration)
    {
        // The collections and commands exist before any subscription, so RefreshReaderListEvent
        // can execute the command even before WindowLoadedExecute has attached a pipeline; such an
        // execution has no subscriber and does nothing.
        Readers = new ReactiveCollection<string>()
            .AddTo(disposables);

        EventHistory = new ReactiveCollection<MonitorEvent>()
            .AddTo(disposables);

        RefreshReaderListCommand = new ReactiveCommand()
            .AddTo(disposables);

        ClearEventListCommand = new ReactiveCommand()
            .AddTo(disposables);

        this.eventAggregator = eventAggregator;
        this.regionManager = regionManager;
        this.containerProvider = containerProvider;
        this.dialogService = dialogService;
        this.appController = appController;
        this.contextFactory = contextFactory;
        this.monitorFactory = monitorFactory;
        this.deviceMonitorFactory = deviceMonitorFactory;
        this.configuration = configuration;

        SoftwareVersion = this.appController.SoftwareVersion;
        LicenseKey = this.appController.LicenseKey;


        // Each activation event turns navigation on and checks its own menu entry; none of these
        // handlers clears the other check flags.
        this.eventAggregator.GetEvent<LoginActiveEvent>().Subscribe(()=>
        {
            NavigationIsEnabled = true;
            LoginIsChecked = true;
        });
        this.eventAggregator.GetEvent<CashActiveEvent>().Subscribe(()=>
        {
            NavigationIsEnabled = true;
            CashIsChecked = true;
        });
        this.eventAggregator.GetEvent<CustomerBaseEvent>().Subscribe(() =>
        {
            NavigationIsEnabled = true;
            CustomerBaseIsChecked = true;
        });

        this.eventAggregator.GetEvent<NavigationIsEnabledEvent>().Subscribe(()=>
            NavigationIsEnabled = true);
        this.eventAggregator.GetEvent<ChangedLicenseEvent>().Subscribe(()=>
        {
            LicenseKey = this.appController.LicenseKey;
        });
        // Lets other modules ask for a reader rescan through the same pipeline that
        // WindowLoadedExecute sets up.
        this.eventAggregator.GetEvent<RefreshReaderListEvent>().Subscribe(()=> RefreshReaderListCommand.Execute());
            
        this.eventAggregator.GetEvent<WLanServerEvent>().Subscribe(StartWlanServer);

        this.eventAggregator.GetEvent<WindowStateEvent>().Subscribe(SetWindowState);

        // Reader setup is delayed until the controller reports a loaded terminal service, because
        // WindowLoadedExecute reads appController.TerminalService.
        this.eventAggregator.GetEvent<TerminalServiceLoadedEvent>().Subscribe(WindowLoadedExecute);

        // Goes through the setter, so navigation is enabled from the start.
        LoginIsChecked = true;

    }

    public WindowState WindowState
    {
        get => windowState;
        set => SetProperty(ref windowState, value);
    }

    public bool CustomerBaseIsChecked
    {
        get => customerBaseIsChecked;
        set => SetProperty(ref customerBaseIsChecked, value);
    }
    private void SetWindowState(WindowState state)
    {
        WindowState = state;
    }

    private void StartWlanServer(bool start)
    {

    }

    public bool LoginIsChecked
    {
        get => loginIsChecked;
        set
        {
            SetProperty(ref loginIsChecked, value);
            // Checking login always enables navigation, but unchecking it leaves
            // NavigationIsEnabled as it was.
            if(loginIsChecked) NavigationIsEnabled = true;
        } 
    }

    public bool CashIsChecked
    {
        get => cashIsChecked;
        set => SetProperty(ref cashIsChecked, value);
    }

    public object ContentAnimation
    {
        get => contentAnimation;
        set => SetProperty(ref contentAnimation, value);
    }

    public bool NavigationIsEnabled
    {
        get => navigationIsEnabled;
        set => SetProperty(ref navigationIsEnabled, value);
    }

    public string SoftwareVersion
    {
        get => softwareVersion;
        set => SetProperty(ref softwareVersion, value);
    }

    public string LicenseKey
    {
        get => licenseKey;
        set => SetProperty(ref licenseKey, value);
    }

    public string ReaderName
    {
        get => readerName;
        set => SetProperty(ref readerName, value);
    }

    public ReactiveCollection<MonitorEvent> EventHistory { get; }
    public ReactiveCollection<string> Readers { get; }
    public ReactiveCommand RefreshReaderListCommand { get; }
    public ReactiveCommand ClearEventListCommand { get; }

    /// <summary>
    /// Each command is created on its first read and the same instance is returned afterwards.
    /// </summary>
    public ICommand ShowCashModuleCommand => showCashModuleCommand ??= new DelegateCommand(ExecuteShowCashModuleCommand);
    public ICommand ShowCardBackModuleCommand => showCardBackModuleCommand ??= new DelegateCommand(ExecuteShowCardBackModuleCommand);
    public ICommand ShowBlacklistCommand => showBlacklistModuleCommand ??= new DelegateCommand(ExecuteShowBlacklistModuleCommand);

    public ICommand ShowCustomerBaseModuleCommand => showCustomerBaseModuleCommand ??= new DelegateCommand(ExecuteShowCustomerBaseModuleCommand);

    public ICommand ShowSettingsModuleCommand => showSettingsModuleCommand ??= new DelegateCommand(ExecuteShowSettingsModuleCommand);

    public ICommand CloseWindowCommand => closeWindowCommand ??= new DelegateCommand(ExecuteCloseWindowCommand);
    public ICommand MinimizeWindowCommand => minimizeWindowCommand ??= new DelegateCommand(ExecuteMinimizeWindowCommand);
    public ICommand MaximizeWindowCommand => maximizeWindowCommand ??= new DelegateCommand(ExecuteMaximizeWindowCommand);
    public ICommand ShowLoginCommand => showLoginCommand ??= new DelegateCommand(ExecuteShowLoginCommand);
    public ICommand ShowStatisticModuleCommand => showStatisticModuleCommand ??= new DelegateCommand(ExecuteShowStatisticModuleCommand);
    public ICommand ShowAutoBallCardModuleCommand => showAutoBallCardModuleCommand ??= new DelegateCommand(ExecuteShowAutoBallCardModuleCommand);
    public ICommand WindowStateChangedCommand => windowStateChangedCommand ??= new DelegateCommand(ExecuteWindowStateChangedCommand);
    public ICommand ShowDataImportMenuCommand => showDataImportMenuCommand ??= new DelegateCommand(ExecuteShowDataImportMenuCommand);

    /// <summary>
    /// Runs as async void from the aggregator, so every failure that should reach the user is
    /// caught here and shown as a notification. Reader monitoring is set up first, then the
    /// terminal's own reader is initialized.
    /// </summary>
    private async void WindowLoadedExecute()
    {
        terminalService = appController.TerminalService;

        // With no terminal service, neither PC/SC monitoring nor reader initialization happens.
        if (terminalService is null) return;

        // PC/SC monitoring is set up only when the terminal name lacks the fixed substring;
        // otherwise only the terminal's reader initialization below runs.
        if(terminalService.CurrentTerminal.Contains("Silicon") is false)
        {
            try
            {
                // Each attach, detach or initialize event is turned into a text line and passed to
                // Log; errors end this subscription through OnError.
                subscriptionDeviceMonitor = deviceMonitorFactory
                    .CreateObservable(SCardScope.System)
                    .Select(GetDeviceMonitorEvent)
                    .Do(Log)
                    .Subscribe(_ =>
                    {
                    }, OnError);

                // Each execution enumerates readers, replaces the visible list, then resubscribes
                // the per-reader monitor. For example, a rescan that finds two readers refills
                // Readers with both names and monitors both.
                RefreshReaderListCommand
                    .Select(_ => GetReaderNames(contextFactory))
                    .Do(UpdateReaderList)
                    .Do(readerNames => SubscribeToReaderEvents(monitorFactory, readerNames))
                    .Subscribe()
                    .AddTo(disposables);

                ClearEventListCommand
                    .Do(_ => EventHistory.ClearOnScheduler())
                    .Subscribe()
                    .AddTo(disposables);

                try
                {
                    // The first rescan has its own catch, so a failure here is reported without
                    // being treated as a setup failure.
                    RefreshReaderListCommand.Execute();
                }
                catch (Exception ex)
                {
                    dialogService.ShowNotification(ex.Message, _ => { });
                }
            }
            catch (Exception er)
            {
                dialogService.ShowNotification(er.Message, _ => { });
            }
        }

        try
        {
            // Awaited inside the try so that exceptions from reader initialization reach the
            // notification below.
            ReaderName = terminalService.CurrentTerminal;
            await terminalService.IntializeReader();
        }
        catch (Exception er)
        {
            dialogService.ShowNotification(er.Message, _ => { });
        }
    }


    /// <summary>
    /// Always resolves and adds a new import menu view; the third Add argument makes Prism create a
    /// scoped region manager, which is handed to the view model.
    /// </summary>
    private void ExecuteShowDataImportMenuCommand()
    {
        WindowState = WindowState.Normal;
        ViewsHelper.DeactivateActiveViews(_region);

        var itemViewModel = containerProvider.Resolve<IDataImportMenuViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;
    }

    /// <summary>
    /// While this window is normal or maximized, the main window of every process with the fixed
    /// name is minimized through ShowWindow. A minimized state changes nothing, and any other value
    /// throws.
    /// </summary>
    private void ExecuteWindowStateChangedCommand()
    {
        switch (WindowState)
        {
            case WindowState.Normal:
            case WindowState.Maximized:
                var openTerminalProcesses = System.Diagnostics.Process.GetProcessesByName("SystemCard");
                foreach (var proc in openTerminalProcesses)
                {
                    hWnd = proc.MainWindowHandle.ToInt32();
                    ShowWindow(hWnd, SW_MINIMIZED);
                }

                break;
            case WindowState.Minimized:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    [DllImport("User32")]
    private static extern int ShowWindow(int hwnd, int nCmdShow);

    /// <summary>
    /// Refreshes readers before showing the module so its card handling sees the current reader
    /// set; an existing view is reactivated instead of creating a second one.
    /// </summary>
    private void ExecuteShowAutoBallCardModuleCommand()
    {
        WindowState = WindowState.Normal;
        RefreshReaderListCommand.Execute();
        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);
        if (ViewsHelper.TryActivateViewModel<IAutoBallCardViewModel>(_region))
        {
            return;
        }


        var itemViewModel = containerProvider.Resolve<IAutoBallCardViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;


    }

    /// <summary>
    /// Always adds a new statistic view and is the only show command that maximizes the window
    /// afterwards.
    /// </summary>
    private void ExecuteShowStatisticModuleCommand()
    {

        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);

        var itemViewModel = containerProvider.Resolve<IStatisticViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;

        WindowState = WindowState.Maximized;

    }

    private void ExecuteShowBlacklistModuleCommand()
    {
        WindowState = WindowState.Normal;
        RefreshReaderListCommand.Execute();
        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);

        var itemViewModel = containerProvider.Resolve<IBlacklistViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;
    }

    private void ExecuteShowSettingsModuleCommand()
    {
        WindowState = WindowState.Normal;

        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);

        // If a settings view is already in the region, an admin user only gets it activated again
        // and the code below does not run; any other user goes through the role check below.
        if(authenticationService.CurrentUser.Roles.Contains("AdminRole") && ViewsHelper.TryActivateViewModel<ISettingsMenuViewModel>(_region))
        {
            return;
        }
        // Reached by every non-admin user, and by an admin when no settings view is in the region
        // yet; a new settings view is always added here.
        var itemViewModel = containerProvider.Resolve<ISettingsMenuViewModel>();

        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);

        // Needs authenticationService to be set by InitAuthentificationService, and needs a
        // current user.
        if (authenticationService.CurrentUser.Roles.Contains("AdminRole") is false)
        {
            // Non-admins never see the settings view directly: it stays inactive and is passed to
            // the login view model as SourceView, and the login view is shown in its place.
            _region.Deactivate(itemViewModel.View);

            var loginViewModel = containerProvider.Resolve<ILoginViewModel>();
            loginViewModel.SourceView = itemViewModel.View;
            loginViewModel.IsVisible = Visibility.Visible;

            // The login view is added only if it is not already in the region, so the same view
            // instance is not added twice.
            if (_region.Views.Contains(loginViewModel.View) is false)
            {
                IRegionManager manager = _region.Add(loginViewModel.View);
                loginViewModel.ScopedRegionManager = manager;
            }

            _region.Activate(loginViewModel.View);
        }
        else
        {
            _region.Activate(itemViewModel.View);

            itemViewModel.ScopedRegionManager = scopedRegion;
        }
    }

    /// <summary>
    /// Unlike the other modules, the customer base view is added without a scoped region manager.
    /// </summary>
    private void ExecuteShowCustomerBaseModuleCommand()
    {
        WindowState = WindowState.Normal;
        RefreshReaderListCommand.Execute();
        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);

        if(ViewsHelper.TryActivateViewModel<ICustomerBaseViewModel>(_region))
        {
            return;
        }
        var itemViewModel = containerProvider.Resolve<ICustomerBaseViewModel>();

        _region.Add(itemViewModel.View);

        _region.Activate(itemViewModel.View);

    }

    /// <summary>
    /// Uses _region as left by an earlier call and does not look the region up itself.
    /// </summary>
    private void ExecuteShowCashModuleCommand()
    {
        WindowState = WindowState.Normal;
        RefreshReaderListCommand.Execute();

        ViewsHelper.DeactivateActiveViews(_region);

        if (ViewsHelper.TryActivateViewModel<ICashViewModel>(_region))
        {
            return;
        }
        var itemViewModel = containerProvider.Resolve<ICashViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;
               
    }

    private void ExecuteShowCardBackModuleCommand()
    {
        WindowState = WindowState.Normal;
        RefreshReaderListCommand.Execute();
        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];

        ViewsHelper.DeactivateActiveViews(_region);

        var itemViewModel = containerProvider.Resolve<ICardBackViewModel>();
        IRegionManager scopedRegion = _region.Add(itemViewModel.View, null, true);
        _region.Activate(itemViewModel.View);

        itemViewModel.ScopedRegionManager = scopedRegion;

    }

    private void ExecuteShowLoginCommand()
    {
        WindowState = WindowState.Normal;
        ManuelInitialize();
    }

    /// <summary>
    /// Asks for confirmation first. The resource keys are the German message texts, looked up in
    /// the current UI culture. Only a No answer cancels; otherwise services are shut down and the
    /// application exits.
    /// </summary>
    private void ExecuteCloseWindowCommand()
    {
        System.Diagnostics.Process cp = System.Diagnostics.Process.GetCurrentProcess();
        cp.MinWorkingSet = cp.MinWorkingSet;

        var result = MessageBox.Show(SR.ResourceManager.GetString("Wollen Sie wirklich die Anwendung schliessen?", Thread.CurrentThread.CurrentUICulture),
            SR.ResourceManager.GetString("Anwendung", Thread.CurrentThread.CurrentUICulture),
            MessageBoxButton.YesNo, MessageBoxImage.Question);


        if (result == MessageBoxResult.No)
        {
            return;
        }

        ShutdownServices();

        Application.Current.Shutdown();
    }

    private void ShutdownServices()
    {
    }

    /// <summary>
    /// Toggles the real main window between maximized and normal; the WindowState property of this
    /// view model is not changed.
    /// </summary>
    private void ExecuteMaximizeWindowCommand()
    {
        if (Application.Current.MainWindow != null)
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
    }

    private static void ExecuteMinimizeWindowCommand()
    {
        if (Application.Current.MainWindow != null)
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
    }

    /// <summary>
    /// Builds one log line per device event from its type name and comma-joined readers. For
    /// example, ReadersAttached for readers A and B gives "Event type ReadersAttached, (readers: A,
    /// B)".
    /// </summary>
    private string GetDeviceMonitorEvent(DeviceMonitorEvent ev)
    {
        switch (ev)
        {
            case DeviceMonitorInitialized _:
                foreach (var reader in ev.Readers) 
                    continue;
                break;
            case ReadersDetached _:
                foreach (var reader in ev.Readers) 
                    continue;

                break;
            case ReadersAttached _:

                foreach (var reader in ev.Readers) 
                    continue;

                break;
        }

        return $"Event type {ev.GetType().Name}, (readers: {string.Join(", ", ev.Readers)})";
    }

    private void Log(string message)
    {
    }

    /// <summary>
    /// Resolves the service before the first await, so authenticationService is already set when
    /// the calling method continues. Then it writes Address and CardType, loads the country code
    /// and loads the license key.
    /// </summary>
    private async void InitAuthentificationService()
    {
        authenticationService = containerProvider.Resolve<IAuthenticationService>();

        ISettingRepository settingRepository = containerProvider.Resolve<ISettingRepository>();
        settingRepository.SetKey("Address", appController.Address.ToDocument());
        settingRepository.SetKey("CardType", (int)EnumCardType.Contactless);

        appController.CountryCode = await settingRepository.GetKey<string>(ConfigNames.CountryCode, "");
        // An empty stored country code is filled from configuration and read back, with the
        // configured value as the default.
        if (appController.CountryCode == "")
        {
            settingRepository.SetKey(ConfigNames.CountryCode, configuration[ConfigNames.CountryCode]);
            appController.CountryCode = await settingRepository.GetKey<string>(ConfigNames.CountryCode, configuration[ConfigNames.CountryCode]);
        }

        // The stored license key, or the fixed default when none is stored, goes to both the
        // controller and the bound LicenseKey property.
        appController.LicenseKey = await settingRepository.GetKey<string>(ConfigNames.LicenseKey, "00000000");
        LicenseKey = appController.LicenseKey;

    }
    /// <summary>
    /// Shows the login view again from the existing _region. Unlike Initialize, it adds the view
    /// without a scoped region manager and does not log in automatically.
    /// </summary>
    private async void ManuelInitialize()
    {

        

        // LoadStandardAnimation blocks until its work finishes and returns a completed task, so
        // this await continues on the calling thread despite ConfigureAwait(false).
        await LoadStandardAnimation().ConfigureAwait(false);

        var loginViewModel = containerProvider.Resolve<ILoginViewModel>();

        _region.RemoveAll();
        loginViewModel.IsVisible = Visibility.Visible;

        _region.Add(loginViewModel.View);

        if(authenticationService is null)
            InitAuthentificationService();
        
    }

    /// <summary>
    /// Startup entry point: loads the animation, caches the main region, clears it, shows login
    /// with a scoped region manager, then tries an automatic login.
    /// </summary>
    public async void Initialize()
    {



        await LoadStandardAnimation().ConfigureAwait(false);

        var loginViewModel = containerProvider.Resolve<ILoginViewModel>();

        _region = regionManager.Regions[KnownRegionNames.MainContentRegion];
        _region.RemoveAll();
        loginViewModel.IsVisible = Visibility.Visible;

        IRegionManager scopedRegionManager = _region.Add(loginViewModel.View, null, true);

        loginViewModel.ScopedRegionManager = scopedRegionManager;
        loginViewModel.LogInAutomatically();

        if (authenticationService is null)
            InitAuthentificationService();
        
    }


    /// <summary>
    /// Parses the XAML file under Templates, relative to the working directory, into
    /// ContentAnimation on the current synchronization context, and waits for it. Read or parse
    /// failures arrive as AggregateException from Wait; they are swallowed and leave the previous
    /// animation in place.
    /// </summary>
    private Task LoadStandardAnimation()
    {
        Task task;

        try
        {
            task = Task.Factory.StartNew(
                () =>
                {
                    var bytes = File.ReadAllBytes("Templates\\Animation.xaml");

                    using var sMem = new MemoryStream();
                    sMem.Write(bytes, 0, bytes.Length);
                    sMem.Flush();
                    sMem.Seek(0, SeekOrigin.Begin);

                    ContentAnimation = XamlReader.Load(sMem);
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());

            task.Wait();
        }
        catch (AggregateException)
        {
            return Task.CompletedTask;
        }

        return task;
    }


    /// <summary>
    /// Stores the given thread on the controller for other parts of the program to use.
    /// </summary>
    public void SetThread(Thread mt)
    {
        appController.MainThread = mt;
    }

    /// <summary>
    /// Opens a system-scope PC/SC context for each call and disposes it after listing readers. On
    /// failure it saves a DebugMessage to the default database synchronously and returns an empty
    /// array, so the caller then drops monitoring.
    /// </summary>
    private string[] GetReaderNames(IContextFactory contextFactory)
    {
        try
        {
            using ISCardContext context = contextFactory.Establish(SCardScope.System);
            return context.GetReaders();
        }
        catch (Exception ex)
        {
            var debugMessage = new DebugMessage
            {
                Kasse = appController.Kasse,
                MessageDetails = null,
                Message = ex.Message + "\n" + ex.StackTrace,
                Date = DateTime.Now
            };

            Run.Sync(() => DB.Default.SaveAsync(debugMessage));
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Both lists are cleared, which drops old event history whenever the reader set is rebuilt;
    /// all changes go through the collections' scheduler.
    /// </summary>
    private void UpdateReaderList(IEnumerable<string> readerNames)
    {
        Readers.ClearOnScheduler();
        EventHistory.ClearOnScheduler();
        Readers.AddRangeOnScheduler(readerNames);
    }

    /// <summary>
    /// The old monitor is disposed first, so at most one per-reader monitor exists; an empty reader
    /// list leaves none running.
    /// </summary>
    private void SubscribeToReaderEvents(IMonitorFactory monitorFactory, IReadOnlyCollection<string> readerNames)
    {
        subscription?.Dispose();

        if (readerNames.Count <= 0)
        {
            return;
        }

        subscription = monitorFactory
            .CreateObservable(SCardScope.System, readerNames)
            .Do(ev => GetEvents(ev))
            .Subscribe(_ => { }, OnError);
    }

    /// <summary>
    /// Handles events from the one reader whose name matches the fixed string. Insert and remove
    /// publish an aggregator event first, then notify the controller's active view model if there
    /// is one. Status changes are ignored.
    /// </summary>
    private void GetEvents(MonitorEvent ev)
    {
        ICardEvents cardEvents = null;

        if(ev.ReaderName != "ACS ACR122 0") return;
        switch (ev)
        {
            case CardStatusChanged cardStatusChanged:
                break;

            case CardRemoved _:
                eventAggregator.GetEvent<CardEjectedEvent>().Publish();

                cardEvents = appController.ActiveViewModel;
                cardEvents?.CardRemoved();
                
                Log("Card removed");
                break;

            case CardInserted _:
                eventAggregator.GetEvent<CardAttachedEvent>().Publish();

                cardEvents = appController.ActiveViewModel;
                cardEvents?.CardInserted();

                Log("Card inserted");

                break;

            case MonitorInitialized _:
                Log("Monitor Initialized");

                break;
            case MonitorCardInfoEvent _:
                Log("Monitor CardInfo: " + ev.GetType().FullName);

                break;
        }
    }

    /// <summary>
    /// An Rx sequence that reports an error ends. The per-reader monitor stays off until the next
    /// refresh resubscribes, and the device monitor is not recreated.
    /// </summary>
    private void OnError(Exception exception)
    {
        System.Diagnostics.Debug.Print(exception.Message);
        Readers.ClearOnScheduler();
        EventHistory.ClearOnScheduler();
    }

    #region IDisposable Support

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only managed subscriptions are released; a call with disposing false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;

        subscriptionDeviceMonitor?.Dispose();
        subscription?.Dispose();
        disposables.Dispose();
    }

    /// <summary>
    /// Disposes everything, then installs an empty CompositeDisposable so that later AddTo calls
    /// have a live container.
    /// </summary>
    public void PerformDisposing()
    {
        Dispose(disposing: true);
        disposables = new CompositeDisposable();
    }

    #endregion
}
