/*
 * Holds the signed-in user for the application and decides who is authenticated and which roles
 * they have. Credentials are checked against active users loaded from the user repository and
 * cached in the users field; showing the login screen reloads that list. A LoginEvent or
 * ChangePasswordEvent puts the matching view into the main content region. Logout replaces the
 * current user with a sentinel whose ID is "-1", which IsUserAuthenticated treats as nobody.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using AuthenticationService.Strings;
using AuthenticationService.ViewModels;
using Contracts.ContentServices.Authentication;
using Contracts.Contents;
using Contracts.Events;
using Contracts.Regions;
using DomainClasses.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation.Regions;

namespace AuthenticationService.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IContainerProvider unityContainer;
        private readonly ILoggerFacade logger;
        /// <summary>
        /// Null until first loaded; ShowLogin refreshes it on every call, while SetUser loads it
        /// only while it is still null.
        /// </summary>
        private List<User> users;

        public User CurrentUser { get; set; }
        public string User => CurrentUser?.UserName;

        public AuthenticationService(IEventAggregator eventAggregator,
            IRegionManager regionManager,
            IContainerProvider unityContainer,
            ILoggerFacade logger)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.unityContainer = unityContainer;
            this.logger = logger;
            // Runs before the subscriptions, so the service starts with the "-1" sentinel user and
            // publishes a LogoutEvent during construction.
            Logout();
            this.eventAggregator.GetEvent<LoginEvent>().Subscribe(ShowLogin);
            this.eventAggregator.GetEvent<ChangePasswordEvent>().Subscribe(ShowChangePasswordView);
        }

        private void ShowChangePasswordView()
        {
            var viewModel = unityContainer.Resolve<IChangePasswordViewModel>();
            var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
            region.Add(viewModel.View);
            region.Activate(viewModel.View);
        }

        private void Logout(bool obj)
        {
            if (!obj)
            {
                Logout();
            }
        }

        private async void ShowLogin(string userName)
        {
            // ILoginViewModel is registered as transient, so each LoginEvent builds a new login
            // view and adds it to the region.
            var viewModel = unityContainer.Resolve<ILoginViewModel>();
            var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
            region.Add(viewModel.View);
            var userRepository = unityContainer.Resolve<Contracts.Repositories.IUserRepository>();
            // Reloading here picks up passwords saved since the last login, because SetUser reuses
            // whatever list is cached.
            users = await userRepository.GetActiveUsers();
            viewModel.UserList = new ObservableCollection<User>(users);
            // Activation comes after the list is assigned, so the view shows the freshly loaded
            // users.
            region.Activate(viewModel.View);
            region.Views.Count();
        }

        public void Logout()
        {
            // A sentinel rather than null: IsUserAuthenticated, IsUserAuthorized and User all work
            // against it, and the empty Roles makes every role check fail.
            CurrentUser = new User
            {
                ID = "-1",
                UserName = string.Empty,
                Roles = []
            };
            eventAggregator.GetEvent<LogoutEvent>().Publish();
        }

        public void SetUserByKey(string key)
        {
        }

        public void SetUserByPin(string pin)
        {
        }

        public bool IsUserAuthenticated()
        {
            return CurrentUser != null && CurrentUser.ID != "-1";
        }

        public async Task<bool> IsValidUser(string userName, string password)
        {
            if (await SetUser(userName, password))
            {
                // CurrentUser ist gesetzt
                var name = userName;
                // Only the literal stored name "Standardnutzer" is swapped for its localized text,
                // and only in the published event; CurrentUser keeps the stored record.
                if (name == @"Standardnutzer")
                {
                    name = SR.ResourceManager.GetString("Standardnutzer", Thread.CurrentThread.CurrentUICulture);
                }

                eventAggregator.GetEvent<UserChangedEvent>().Publish(name);
                return true;
            }

            return false;
        }

        public bool IsUserAuthorized(string role)
        {
            if (CurrentUser?.Roles == null)
            {
                return false;
            }

            return CurrentUser.Roles.Contains(role);
        }

        private async Task<bool> SetUser(string userName, string password)
        {
            // An empty password becomes null so that it matches users stored with a null Password.
            if (password == string.Empty)
            {
                password = null;
            }

            if (users == null)
            {
                var userRepository = unityContainer.Resolve<Contracts.Repositories.IUserRepository>();
                users = await userRepository.GetActiveUsers();
            }

            // Name and password must both match exactly; SingleOrDefault throws
            // InvalidOperationException if two active users share both. A failed match leaves
            // CurrentUser unchanged.
            var user = users.SingleOrDefault(t => t.UserName == userName && t.Password == password);
            if (user != null)
            {
                CurrentUser = user;
                return true;
            }

            return false;
        }
    }
}
