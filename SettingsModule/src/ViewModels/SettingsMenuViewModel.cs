/*
 * Opens each settings screen from the menu and works out whether the admin-only options are shown.
 * Every Show handler follows the same sequence: it looks up the main content region through the
 * injected parent region manager, resolves the screen's view model from the container, adds that
 * view model's view with a new scoped region manager, hands the manager to the view model and only
 * then activates the view. The change-password entry publishes an event instead of navigating.
 * Each time the menu becomes active, IsAdminEnabled is recomputed from the current user's roles.
 */
using Contracts.ContentServices.Authentication;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Linq;
using System.Windows.Input;
using Contracts.ContentServices.Opendoor;
using Contracts.ContentServices.Self;
using Contracts.ContentServices.Printer;

namespace SettingsModule.ViewModels
{
    /// <summary>
    /// Settings menu. Each Show command resolves a fresh view model from the container and opens
    /// its view in the main content region with its own scoped region manager.
    /// </summary>
    public class SettingsMenuViewModel : ExtendedViewModelBase, ISettingsMenuViewModel
    {
        /// <summary>
        /// Holds the manager handed in by whoever hosts the menu; it stays null until the
        /// ScopedRegionManager setter runs.
        /// </summary>
        private IRegionManager scopedRegionManager;
        /// <summary>
        /// The manager injected at construction. Every Show handler uses it to find the main
        /// content region, so the settings screens open next to the menu and not inside a scoped
        /// region.
        /// </summary>
        private readonly IRegionManager parentRegionManager;
        private readonly IHeaderViewModel headerViewModel;
        /// <summary>
        /// Used only to resolve the view model for each screen when its Show command runs.
        /// </summary>
        private readonly IContainerProvider containerProvider;
        /// <summary>
        /// Read on each activation to decide whether the admin-only options are shown.
        /// </summary>
        private readonly IAuthenticationService authenticationService;
        private readonly IDebugServices debugServices;

        /// <summary>
        /// Each command field is filled on the first read of its property and reused after that, so
        /// the view always binds to the same command instance.
        /// </summary>
        private ICommand showCommonOptionsCommand;
        private ICommand showInitBallautomatCommand;
        private ICommand showDateTimeCardCommand;
        private ICommand showDataCardCommand;
        private ICommand showBlacklistCommand;
        private ICommand showOnlineReaderCommand;
        private ICommand showLanguageOptionsCommand;
        private ICommand showSelfCommand;
        private ICommand showPrinterCommand;
        /// <summary>
        /// Starts as false, so the admin options stay hidden until the first activation has checked
        /// the user's roles.
        /// </summary>
        private bool isAdminEnabled;
        private ICommand showOpenDoorCommand;


        /// <summary>
        /// Bound by the view to show the admin-only options. It is recomputed each time the menu
        /// becomes active, so a change of user is picked up when the menu is shown again.
        /// </summary>
        public bool IsAdminEnabled
        {
            get
            {
                return isAdminEnabled;
            }
            set
            {
                SetProperty(ref isAdminEnabled, value);
            }
        }

        /// <summary>
        /// This getter and the other lazy command getters below map each command to the handler
        /// that opens one screen.
        /// </summary>
        public ICommand ShowCommonOptionsCommand
        {
            get
            {
                return showCommonOptionsCommand ?? (showCommonOptionsCommand = new DelegateCommand(ExecuteShowCommonOptionsCommand));
            }
        }

        public ICommand ShowInitBallautomatCommand
        {
            get
            {
                // The property and the handler names differ, but this command opens the init card
                // screen.
                return showInitBallautomatCommand ?? (showInitBallautomatCommand = new DelegateCommand(ExecuteShowInitCardCommand));
            }
        }

        public ICommand ShowDateTimeCardCommand
        {
            get
            {
                return showDateTimeCardCommand ?? (showDateTimeCardCommand = new DelegateCommand(ExecuteShowDateTimeCardCommand));
            }
        }

        public ICommand ShowDataCardCommand
        {
            get
            {
                return showDataCardCommand ?? (showDataCardCommand = new DelegateCommand(ExecuteShowDataCardCommand));
            }
        }

        public ICommand ShowBlackListCommand
        {
            get
            {
                return showBlacklistCommand ?? (showBlacklistCommand = new DelegateCommand(ExecuteShowBlacklistCommand));
            }
        }

        public ICommand ShowOnlineReaderCommand
        {
            get
            {
                return showOnlineReaderCommand ?? (showOnlineReaderCommand = new DelegateCommand(ExecuteShowOnlineReaderCommand));
            }
        }

        public ICommand ShowOpenDoorCommand
        {
            get
            {
                return showOpenDoorCommand ?? (showOpenDoorCommand = new DelegateCommand(ExecuteShowOpenDoorCommand));
            }
        }
        /// <summary>
        /// Opens the club details screen. Its view model loads its values when it becomes active
        /// and writes them back when saved.
        /// </summary>
        public ICommand ShowSelfCommand
        {
            get
            {
                return showSelfCommand ?? (showSelfCommand = new DelegateCommand(ExecuteShowSelfCommand));
            }
        }

        public ICommand ShowPrinterCommand
        {
            get
            {
                return showPrinterCommand ?? (showPrinterCommand = new DelegateCommand(ExecuteShowPrinterCommand));
            }
        }

        /// <summary>
        /// Unlike the other commands, this one is created anew on every read. It opens no screen
        /// and only publishes ChangePasswordEvent through Aggregator, so whatever subscribes to
        /// that event handles the change.
        /// </summary>
        public ICommand ShowChangePasswordCommand => new DelegateCommand(() => Aggregator.GetEvent<Contracts.Events.ChangePasswordEvent>().Publish());

        

        private void ExecuteShowSelfCommand()
        {
            // The indexer throws if the parent manager has no region with this name, so the menu
            // only works when the main content region is registered.
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            // Resolve throws if the container has no registration for this interface. The handler
            // depends on the resolved view model exposing its view through View.
            var optionsVm = containerProvider.Resolve<IOpenSelfViewModel>();
            // Passing true asks Prism to create a scoped region manager for the added view. It has
            // to be assigned before activation, because the view model's setter uses it to add the
            // header into that view's "Header" region.
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            // Activation comes last, so the view is shown only after its header has been placed in
            // its own region.
            region.Activate(optionsVm.View);

        }
        private void ExecuteShowPrinterCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IPrinterViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        /// <summary>
        /// Opens the opening-hours card screen, which writes to the terminal when its save command
        /// runs.
        /// </summary>
        private void ExecuteShowOpenDoorCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IOpenDoorViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        /// <summary>
        /// The command name and the resolved interface differ, so renaming either one does not
        /// change which screen opens.
        /// </summary>
        private void ExecuteShowOnlineReaderCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            // This command opens the IWLanViewModel screen.
            var optionsVm = containerProvider.Resolve<IWLanViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        public ICommand ShowLanguageOptionsCommand
        {
            get
            {
                return showLanguageOptionsCommand ?? (showLanguageOptionsCommand = new DelegateCommand(ExecuteShowLanguageOptionsCommand));
            }
        }


        /// <summary>
        /// Opens the language screen. Choosing a language there saves it right away, so this menu
        /// only handles navigation.
        /// </summary>
        private void ExecuteShowLanguageOptionsCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<ILanguageViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        private void ExecuteShowBlacklistCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IBlacklistCardViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        private void ExecuteShowDataCardCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IDataCardViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        private void ExecuteShowDateTimeCardCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IDateTimeCardViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        private void ExecuteShowInitCardCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<IInitCardViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);

        }

        /// <summary>
        /// All of these handlers are alike, and only the resolved interface differs. A new screen
        /// needs its own interface, a View and a ScopedRegionManager setter that accepts the scoped
        /// manager.
        /// </summary>
        private void ExecuteShowCommonOptionsCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            var optionsVm = containerProvider.Resolve<ICommonOptionsViewModel>();
            var scopedRegionManager = region.Add(optionsVm.View, null, true);
            optionsVm.ScopedRegionManager = scopedRegionManager;
            region.Activate(optionsVm.View);
            
        }

        public IView View { get; set; }

        public SettingsMenuViewModel(ISettingsMenuView view,
                                 IRegionManager regionManager,
                                 IHeaderViewModel headerViewModel,
                                 IContainerProvider containerProvider,
                                 IAuthenticationService authenticationService,
                                 IDebugServices debugServices) 
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.containerProvider = containerProvider;
            this.authenticationService = authenticationService;
            this.debugServices = debugServices;
           
           
            // The shared header text is cleared only when the menu is constructed and not on later
            // activations. Returning from a screen can therefore leave that screen's last message
            // in the header.
            this.headerViewModel.Message = "";
            View = view;
            View.ViewModel = this;
            // The subscription lasts as long as the view model does, and the handler runs on every
            // change of IsActive.
            IsActiveChanged += (s, o) => { OnActivated(); };

        }

        /// <summary>
        /// Deactivation leaves IsAdminEnabled at its last value, and only a new activation updates
        /// it.
        /// </summary>
        private void OnActivated()
        {
            if (IsActive)
            {
                // Throws if there is no current user or the user has no roles. The role name is
                // matched exactly, including case.
                IsAdminEnabled = authenticationService.CurrentUser.Roles.Contains("AdminRole");
        }
        }

       

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            // If null is assigned here, SetProperty stores it and the next line throws, because
            // the setter reads the new value straight away.
            set
            {
                SetProperty(ref scopedRegionManager, value);

                // The menu itself can also be hosted with a scoped manager, which puts the shared
                // header into its own "Header" region.
                var region = scopedRegionManager.Regions["Header"];
                // The header view is added and then activated, so it is the view that region
                // shows.
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        
        
    }
}
