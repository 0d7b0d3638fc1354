/*
 * Drives the change-password screen. The view's code-behind supplies the old password and, once
 * two matching entries pass VerifyNewPassword, the new one, which also enables OK. OK re-checks
 * the old password through the authentication service, saves the new one through the user
 * repository and raises a LoginEvent so the user signs in again. Cancel acts only while a user is
 * authenticated.
 */
using System.Linq;
using System.Windows;
using AuthenticationService.Views;
using Contracts.ContentServices.Authentication;
using Contracts.Contents;
using Contracts.Events;
using Contracts.Helpers;
using Contracts.Prism;
using Contracts.Regions;
using DomainClasses.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;

namespace AuthenticationService.ViewModels
{
    public interface IChangePasswordViewModel : IViewModelFirst
    {
        Visibility Message { get; set; }
        bool CanOkExecute { get; set; }
        string Password { get; set; }
        string OldPassword { get; set; }
    }

    public partial class ChangePasswordViewModel : Contracts.Regions.ViewModelBase, IChangePasswordViewModel
    {
        private readonly IAuthenticationService authentificationService;
        private readonly IContainerProvider unityContainer;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;
        /// <summary>
        /// Stays hidden until a wrong old password or a failed save.
        /// </summary>
        private Visibility message = Visibility.Hidden;
        /// <summary>
        /// Starts false, so OK is disabled until the view confirms a valid new password.
        /// </summary>
        private bool readyToValidate;
        private string userName;
        private string oldPassword;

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

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        public string OldPassword
        {
            get { return oldPassword; }
            set { SetProperty(ref oldPassword, value); }
        }

        public Visibility Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        public bool CanOkExecute
        {
            get => readyToValidate;
            set => SetProperty(ref readyToValidate, value);
        }

        public string Password { get; set; }
        public IView View { get; set; }

        public ChangePasswordViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IContainerProvider unityContainer, IAuthenticationService authentificationService, IContentChangePasswordView view)
        {
            View = view;
            View.ViewModel = this;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.unityContainer = unityContainer;
            this.authentificationService = authentificationService;

            authentificationService.SetUserByKey(string.Empty);

            CancelCommand = new DelegateCommand(CancelExecute);
            // ObservesCanExecute re-queries CanExecute whenever CanOkExecute raises
            // PropertyChanged, so the view enables or disables OK just by setting that property.
            OkCommand = new DelegateCommand(OkExecute).ObservesCanExecute(() => CanOkExecute);
        }

        internal static bool VerifyNewPassword(string password)
        {
            // All three checks must pass; && short-circuits, so the length check runs first.
            return VerifyPasswordLength(password) && VerifyPasswordValidCharacters(password) && VerifyPasswordScheme(password);
        }
        private static bool VerifyPasswordLength(string password)
        {
            // Inclusive range: an 8- or 15-character entry passes, while a 7- or 16-character one
            // fails.
            return password.Length >= 8 && password.Length <= 15;
        }

        private async void OkExecute()
        {
            // The name comes from the current user, so only the old password is re-entered; on
            // success IsValidUser also replaces CurrentUser and publishes UserChangedEvent.
            if (!await authentificationService.IsValidUser(authentificationService.User, OldPassword))
            {
                Message = Visibility.Visible;
                return;
            }

            var user = authentificationService.CurrentUser;
            {
                var userRepository = unityContainer.Resolve<Contracts.Repositories.IUserRepository>();
                // Password is the value the view stored after both entries matched and passed
                // validation.
                var wasSaved = userRepository.SaveNewPasswordFromUser(user, Password);
                if (wasSaved)
                {
                    var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
                    // The LoginEvent published below is handled by the authentication service,
                    // which adds a login view and reloads the user list so the new password
                    // applies to that login.
                    region.RemoveViewFromRegion<ChangePasswordView>();
                    region.Activate(region.Views.First());
                    eventAggregator.GetEvent<LoginEvent>().Publish(user.UserName);
                }
                else
                {
                    Message = Visibility.Visible;
                }
            }
        }

        private void CancelExecute()
        {
            var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
            // With no authenticated user, cancel does nothing and the change-password view stays.
            if (authentificationService.IsUserAuthenticated())
            {
                region.DeactivateActiveViews();
                region.Activate(region.Views.First());
            }
        }
    }
}
