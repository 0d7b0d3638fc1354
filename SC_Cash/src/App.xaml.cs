/*
 * Sets up the Prism application in the order Prism calls these overrides. RegisterTypes loads
 * appsettings.json, connects the database and registers shared services. ConfigureModuleCatalog
 * lists the feature modules, and CreateShell resolves MainWindow. InitializeModules then finishes
 * startup once the modules are loaded. The configuration object and the one Controller built from
 * it are shared by every later resolve.
 */
using System.IO;
using System.Windows;
using Contracts.ContentServices.AutoBallCard;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Extensions;
using Contracts.Repositories;
using Contracts.Services;
using Microsoft.Extensions.Configuration;
using PCSC;
using PCSC.Monitoring;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using SC_Cash.ViewModels;
using SC_Cash.Views;

namespace SC_Cash;

public partial class App : PrismApplication
{
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The path is resolved against the executable's folder, not the working directory.
        // AddJsonFile without the optional flag throws if the file is missing.
        var configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
        // Blocks until the database is initialized, so modules that query it later find it ready;
        // a failure here stops startup.
        MongoDB.Entities.Run.Sync(() => Controller.InitDatabaseAsync(configuration));
        // Register gives a new instance on each resolve, so every screen gets its own
        // HeaderViewModel; RegisterSingleton shares one instance.
        containerRegistry.RegisterInstance<IConfigurationRoot>(configuration)
            .RegisterInstance<IController>(new Controller(configuration))
            .Register<IDebug, DebugMessage>()
            .RegisterSingleton<IContextFactory, ContextFactory>()
            .RegisterSingleton<IMonitorFactory, MonitorFactory>()
            .RegisterSingleton<IDeviceMonitorFactory, DeviceMonitorFactory>()
            .Register<IHeaderViewModel, HeaderViewModel>()
            .Register<IAutoBallCardViewModel, AutoBallCardViewModel>()
            .RegisterDialog<NotificationDialogView, NotificationDialogViewModel>();
    }

    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<DataLayer.DataLayerModule>()
            .AddModule<AuthenticationService.AuthenticationModule>()
            .AddModule<DebugService.DebugServiceModule>()
            .AddModule<TranslationService.TranslationModule>()
            .AddModule<EmailService.EmailServiceModule>()
            .AddModule<SettingsModule.SettingsModule>()
            .AddModule<ConnectionCenter.ConnectionCenterModule>()
            .AddModule<PrinterModule.PrinterModule>()
            .AddModule<ExcelToolsModule.ExcelModule>()
            .AddModule<BlacklistModule.BlacklistModule>()
            .AddModule<CustomerBaseModule.CustomerBaseModule>()
            .AddModule<DatenImportModule.ImportModule>()
            .AddModule<StatisticModule.StatisticModule>()
            .AddModule<CashModule.CashModule>()
            .AddModule<BookingReceipt.BookingReceiptModule>()
            .AddModule<CardBackModule.CardBackModule>()
            .AddModule<SepaModule.SepaModule>()
            .AddModule<WLanServerModule.WLanModule>();
    }

    protected override Window CreateShell() => Container.Resolve<MainWindow>();

    protected override void InitializeModules()
    {
        // This runs first because ISettingRepository and ITerminalService, resolved below, are not
        // registered in RegisterTypes and must come from the modules.
        base.InitializeModules();
        // Task.Run keeps GetKey's continuations off the UI thread, so blocking on Result here does
        // not wait on the thread it blocks.
        var language = Task.Run(() => Container.Resolve<ISettingRepository>().GetKey<string>("Language")).Result;
        if (language != null) TranslationSource.Instance.Language = language;
        // The service is set before publishing so that subscribers to TerminalServiceLoadedEvent
        // can read it from IController.
        Container.Resolve<IController>().TerminalService = Container.Resolve<ITerminalService>();
        Container.Resolve<IEventAggregator>().GetEvent<TerminalServiceLoadedEvent>().Publish();
    }
}
