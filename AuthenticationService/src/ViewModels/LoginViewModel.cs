/*
 * Backs the login screen. It lists active users and passes the typed credentials to the
 * authentication service. On success it clears the password, either returns to the view that
 * requested the login or opens the cash view in its own scoped region manager, and publishes
 * UserChangedEvent and NavigationIsEnabledEvent. A failure logs the service out and shows the
 * message. LogInAutomatically follows the same path for the standard user, whose password comes
 * from the repository. Becoming active registers this view model with the application controller
 * and publishes LoginActiveEvent.
 */
using System;
using System.Threading;
using System.Windows;
using AuthenticationService.Strings;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Cash;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Helpers;
using Contracts.Prism;
using Contracts.Regions;
using DomainClasses.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation.Regions;



namespace AuthenticationService.ViewModels
{
    public class LoginViewModel : Contracts.Regions.ViewModelBase, ILoginViewModel, ICardEvents
    {
        private readonly IAuthenticationService authentificationService;
        private readonly IRegionManager parentRegionManager;
        private IRegionManager scopedRegionManager;
        private readonly IEventAggregator eventAggregator;
        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;
        private DelegateCommand loadedCommand;
        private string userName;
        private string password;
        private System.Collections.ObjectModel.ObservableCollection<User> userList;
        /// <summary>
        /// True from the start and never set by this class, so OK is enabled without any input.
        /// </summary>
        private bool readyToValidate = true;
        /// <summary>
        /// The view stays hidden until a LoginVisibleEvent arrives.
        /// </summary>
        private Visibility isVisible = Visibility.Hidden;
        /// <summary>
        /// Collapsed until a failed login; the view hides it again when the password box gets
        /// focus.
        /// </summary>
        private Visibility messageVisibility = Visibility.Collapsed;
        private DelegateCommand enterCommand;
        private readonly IContainerProvider containerProvider;
        private readonly ILoggerFacade logger;
        private readonly IHeaderViewModel customUserControlViewModel;
        private readonly IController appController;

        public DelegateCommand EnterCommand
        {
            get
            {
                // Created on first read and reused afterwards; Enter runs the same path as OK.
                return enterCommand ?? (enterCommand = new DelegateCommand(ExecuteEnterCommand));
            }
        }

        public DelegateCommand OkCommand
        {
            get { return okCommand; }
            set { SetProperty(ref okCommand, value); }
        }

        public DelegateCommand CancelCommand
        {
            get { return cancelCommand; }
            set { SetProperty(ref cancelCommand, value); }
        }

        public DelegateCommand LoadedCommand
        {
            get { return loadedCommand; }
            set { SetProperty(ref loadedCommand, value); }
        }

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public System.Collections.ObjectModel.ObservableCollection<User> UserList
        {
            get => userList;
            set => SetProperty(ref userList, value);
        }

        public bool CanOkExecute
        {
            get => readyToValidate;
            set => SetProperty(ref readyToValidate, value);
        }

        public IView View { get; set; }

        public Visibility IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        public Visibility MessageVisibility
        {
            get => messageVisibility;
            set => SetProperty(ref messageVisibility, value);
        }

        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            set
            {
                SetProperty(ref scopedRegionManager, value);
                // Each assignment adds the header view to the "Header" region of the new scope, so
                // the header appears inside this login view's own regions. A null value throws
                // when the region is looked up.
                scopedRegionManager.Regions["Header"].Add(customUserControlViewModel.View);
            }
        }

        /// <summary>
        /// When set, a successful login or a cancel returns to this view instead of opening a new
        /// cash view.
        /// </summary>
        public IView SourceView { get; set; }

        public string CurrentUser => authentificationService.User;

        public LoginViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IAuthenticationService authentificationService, ILoginView view, IContainerProvider containerProvider, ILoggerFacade logger, IHeaderViewModel customUserControlViewModel, IController appController)
        {
            parentRegionManager = regionManager;
            this.customUserControlViewModel = customUserControlViewModel;
            this.appController = appController;
            // Looks up the header text with the thread's current UI culture rather than
            // SR.Culture.
            this.customUserControlViewModel.Message = SR.ResourceManager.GetString("Melden Sie sich mit Ihrem Benutzernamen an", Thread.CurrentThread.CurrentUICulture);
            View = view;
            View.ViewModel = this;
            this.eventAggregator = eventAggregator;
            this.authentificationService = authentificationService;

            authentificationService.SetUserByKey(string.Empty);
            this.containerProvider = containerProvider;
            this.logger = logger;
            CancelCommand = new DelegateCommand(CancelExecute);
            OkCommand = new DelegateCommand(OkExecute).ObservesCanExecute(() => CanOkExecute);
            this.eventAggregator.GetEvent<LoginVisibleEvent>().Subscribe(MakeVisible);
            // Starts the asynchronous load of active users without awaiting it; the authentication
            // service's ShowLogin may replace UserList with its own fetch.
            SetUserList();
            // IsActiveChanged fires on both activation and deactivation; OnActivated acts only on
            // activation.
            IsActiveChanged += (s, o) => OnActivated();
        }

        private void OnActivated()
        {
            if (IsActive)
            {
                appController.ActiveViewModel = this;
                eventAggregator.GetEvent<LoginActiveEvent>().Publish();
            }
        }

        private void MakeVisible()
        {
            IsVisible = Visibility.Visible;
        }

        public async void LogInAutomatically()
        {
            var userRepository = containerProvider.Resolve<Contracts.Repositories.IUserRepository>();
            // The displayed name is the localized text for the "Standardnutzer" resource key,
            // while the password comes from the repository.
            UserName = SR.ResourceManager.GetString("Standardnutzer", Thread.CurrentThread.CurrentUICulture);
            Password = userRepository.GetStandardUserPassword();
            logger?.Log($"Authentifizierung gestartet für {UserName}", Category.Info, Priority.None);

            var name = UserName;
            // Validation needs the stored name. For example, if the resource returns "Standard
            // user", name becomes "Standardnutzer" for the lookup, while UserName keeps the
            // localized text for display and the event.
            if (name == "Standard user")
            {
                name = "Standardnutzer";
            }

            if (await authentificationService.IsValidUser(name, Password))
            {
                // The PasswordBox is cleared separately because it isn't bound to Password.
                Password = null;
                ((ILoginView)View).ResetPassword();
                var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
                var viewmodel = containerProvider.Resolve<ICashViewModel>();
                // Passing true creates a region manager scope for the cash view, which is handed
                // to it so its nested regions stay separate from other instances.
                var manager = region.Add(viewmodel.View, null, true);
                viewmodel.ScopedRegionManager = manager;
                region.Activate(viewmodel.View);
                // CurrentUser reads through to the service, so bindings must be told it changed.
                RaisePropertyChanged(nameof(CurrentUser));
                // IsValidUser has already published UserChangedEvent, so subscribers receive it
                // twice for each login.
                eventAggregator.GetEvent<UserChangedEvent>().Publish(UserName);
                eventAggregator.GetEvent<NavigationIsEnabledEvent>().Publish();

            }
        }

        private async void SetUserList()
        {
            var userRepository = containerProvider.Resolve<Contracts.Repositories.IUserRepository>();
            UserList = new System.Collections.ObjectModel.ObservableCollection<User>(await userRepository.GetActiveUsers());
        }

        private void ExecuteEnterCommand()
        {
            OkExecute();
        }

        private async void OkExecute()
        {
            logger?.Log($"Authentifizierung gestartet für {UserName}", Category.Info, Priority.None);
            if (await authentificationService.IsValidUser(UserName, Password))
            {
                Password = null;
                ((ILoginView)View).ResetPassword();
                var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
                // With no SourceView, a new cash view is built on every login; otherwise the
                // earlier view is reactivated as it was.
                if (SourceView == null)
                {
                    var viewmodel = containerProvider.Resolve<ICashViewModel>();
                    var manager = region.Add(viewmodel.View, null, true);
                    viewmodel.ScopedRegionManager = manager;
                    region.Activate(viewmodel.View);
                }
                else
                {
                    region.Activate(SourceView);
                }
                RaisePropertyChanged(nameof(CurrentUser));
                eventAggregator.GetEvent<UserChangedEvent>().Publish(UserName);
                eventAggregator.GetEvent<NavigationIsEnabledEvent>().Publish();
            }
            else
            {
                // A failed check leaves the service's CurrentUser untouched, so Logout here ends
                // any previous session and publishes LogoutEvent.
                authentificationService.Logout();
                MessageVisibility = Visibility.Visible;
            }
        }

        private void CancelExecute()
        {
            var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            {
                if (authentificationService.IsUserAuthenticated())
                {
                    // Only an authenticated user can leave the login screen, and when SourceView
                    // is null no view is activated here.
                    region.DeactivateActiveViews();
                    if (SourceView != null)
                    {
                        region.Activate(SourceView);
                    }
                }
            }
        }

        public void CardInserted()
        {
        }

        public void CardRemoved()
        {
        }
    }
}
