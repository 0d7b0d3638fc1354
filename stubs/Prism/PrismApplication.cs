// Replaces Prism's Unity PrismApplication: container, services and modules set up at start
using System.Windows;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Modularity;
using Prism.Navigation.Regions;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        readonly UnityContainerExtension container = new();

        public IContainerProvider Container => container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ContainerLocator.SetContainerExtension(container);
            container.RegisterInstance<IContainerExtension>(container).RegisterInstance<IContainerProvider>(container).RegisterInstance<IContainerRegistry>(container)
                .RegisterInstance<IEventAggregator>(new EventAggregator())
                .RegisterInstance<IRegionManager>(new RegionManager())
                .RegisterSingleton<IDialogService, DialogService>()
                .RegisterInstance<ILoggerFacade>(new DebugLogger())
                .RegisterInstance<IModuleCatalog>(new ModuleCatalog());
            RegisterTypes(container);
            ConfigureModuleCatalog(container.Resolve<IModuleCatalog>());
            var shell = CreateShell();
            MainWindow = shell;
            InitializeModules();
            // Here the shell is shown before OnInitialized, so an override of it needs no base
            // call. Prism's own OnInitialized is the step that shows MainWindow.
            shell?.Show();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }
        protected abstract Window CreateShell();
        protected virtual void InitializeModules() => new ModuleManager(container.Resolve<IModuleCatalog>(), container).Run();
        protected virtual void OnInitialized() { }
    }
}
