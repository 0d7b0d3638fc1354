/*
 * Edits club address settings. On activation Clubname, Street, City and Email are read from the
 * settings repository with empty defaults, and SaveCommand writes them back under the same keys.
 * Saving runs the writes on a task, then on the original context shows a success message in the
 * header. It then waits 1.5 seconds and runs BackCommand, which returns to the settings menu in
 * the parent main content region. ScopedRegionManager must be given a manager with a Header region
 * so the shared header view can be shown there.
 */
using Contracts.ContentServices.Self;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.ContentServices.Authentication;
using Contracts.Extensions;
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
using System.Windows.Input;
using System.Threading.Tasks;

namespace SettingsModule.ViewModels
{
    public class SelfViewModel : ExtendedViewModelBase, IOpenSelfViewModel
    {
        private ICommand backCommand;
        private readonly IHeaderViewModel headerViewModel;
        private IRegionManager scopedRegionManager;
        /// <summary>
        /// Region manager injected by the container; navigation uses its main content region, while
        /// scopedRegionManager only hosts the header.
        /// </summary>
        private readonly IRegionManager parentRegionManager;
        private readonly ISettingRepository settingRepository;
        private readonly IController appController;
        private readonly IContainerProvider containerProvider;
        private readonly IAuthenticationService authenticationService;
        private readonly IDebugServices debugServices;

        public ICommand BackCommand
        {
            get
            {
                // Created on first read and cached; ExecuteSaveCommand also runs this same
                // instance after saving.
                return backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
            }
        }
        public ICommand LoadedCommand
        {
            get
            {
                return loadedCommand ?? (loadedCommand = new DelegateCommand(ExecuteLoadedCommand));
            }
        }
       public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

        private ICommand loadedCommand;

        private ICommand saveCommand;
        private string clubname;
        private string street;
        private string city;
        private string country;
        private string email;

        

        private void ExecuteBackCommand()
        {
            // The region comes from the parent manager, so the settings menu replaces this page in
            // the main content area.
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.TryActivateViewModel<ISettingsMenuViewModel>(region);
        }

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            set
            {
                // Precondition: value is non-null and contains a "Header" region; each assignment
                // adds the shared header view to it and activates it.
                SetProperty(ref scopedRegionManager, value);

                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        private void ExecuteLoadedCommand()
        {
        }


        /// <summary>
        /// Runs the four SetKey calls one after another on a thread-pool task via
        /// Task.Factory.StartNew. The property values are read when the task runs, not when this
        /// method is called.
        /// </summary>
        Task SaveCommandAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                settingRepository.SetKey("Clubname", Clubname);
                settingRepository.SetKey("Street", Street);
                settingRepository.SetKey("City", City);
                settingRepository.SetKey("Email", Email);
            });
        }
        public SelfViewModel(IOpenSelfView view,
                                 IRegionManager regionManager,
                                 IHeaderViewModel headerViewModel,
                                 ISettingRepository settingRepository,
                                 IController appController,
                                 IContainerProvider containerProvider,
                                 IAuthenticationService authenticationService,
                                 IDebugServices debugServices)
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            // The header message is cleared at construction; ExecuteSaveCommand sets it after a
            // save.
            this.headerViewModel.Message = "";
            this.settingRepository = settingRepository;
            this.appController = appController;
            this.containerProvider = containerProvider;
            this.authenticationService = authenticationService;
            this.debugServices = debugServices;
            View = view;
            View.ViewModel = this;
            // Every IsActive change calls OnActivated, which only loads while the page is active.
            IsActiveChanged += (s, o) => { OnActivated(); };

        }

        /// <summary>
        /// Each read is awaited in turn, so the properties fill in one at a time. An empty string
        /// is both the default for a missing key and what the bound fields then show.
        /// </summary>
        private async void OnActivated()
        {
            if (IsActive)
            {
                Clubname = await settingRepository.GetKey<string>("Clubname", "");
                Street = await settingRepository.GetKey<string>("Street", "");
                City = await settingRepository.GetKey<string>("City", "");
                Street = await settingRepository.GetKey<string>("Street", "");
                Email = await settingRepository.GetKey<string>("Email", "");

            }
        }

        public string Clubname
        {
            get { return clubname; }
            set { SetProperty(ref clubname, value); }
        }

        public string Street
        {
            get { return street; }
            set { SetProperty(ref street, value); }
        }

        public string City
        {
            get { return city; }
            set { SetProperty(ref city, value); }
        }

        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        /// <summary>
        /// async void so it can serve as a DelegateCommand action; exceptions from the save go to
        /// the synchronization context instead of reaching the command.
        /// </summary>
        private async void ExecuteSaveCommand()
        {
            // ConfigureAwait(true) resumes on the captured context, so the header message and
            // BackCommand run on the thread that started the save.
            await SaveCommandAsync().ConfigureAwait(true);
            headerViewModel.Message = "Erfolgreich gespeichert";
            // The 1.5 second pause keeps the success message visible before navigating away;
            // SaveCommand stays executable during it.
            await Task.Delay(1500);
            // Navigates exactly as the back button does, through the cached command.
            BackCommand.Execute(null);
        }
    }
}
