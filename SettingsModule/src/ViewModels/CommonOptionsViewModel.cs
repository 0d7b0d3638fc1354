/*
 * Edits the general settings. On activation it loads each value from the setting repository into
 * bindable properties. Saving writes them back under the same string keys, copies country and
 * license into the controller, writes the license to a local text file and publishes two events.
 * The save, back and storage-path commands navigate inside the main content region of the parent
 * region manager. The header appears only after ScopedRegionManager is set, because that setter
 * places the shared header view into the manager's Header region. Each activation reloads the
 * stored values and so overwrites any unsaved edits.
 */
using Contracts.Contents;
using Contracts.ContentServices.Authentication;
using Contracts.Controllers;
using Contracts.Enums;
using Contracts.Repositories;
using Contracts.Regions;
using Contracts.Services;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;
using Contracts.Events;
using Contracts.Helpers;
using System.Timers;

namespace SettingsModule.ViewModels
{
    public class CommonOptionsViewModel : ExtendedViewModelBase, ICommonOptionsViewModel
    {
        /// <summary>
        /// Manager that owns the main content region; all navigation here looks regions up in this
        /// manager, not in the scoped one.
        /// </summary>
        private readonly IRegionManager parentRegionManager;

        private readonly IHeaderViewModel headerViewModel;
        private readonly ISettingRepository settingRepository;
        private readonly IController appController;
        private readonly IContainerProvider containerProvider;
        private readonly IAuthenticationService authenticationService;
        private readonly IDebugServices debugServices;

        /// <summary>
        /// Assigned from outside after construction, and its setter is what puts the header into
        /// view.
        /// </summary>
        private IRegionManager scopedRegionManager;
        private ICommand saveCommand;
        private ICommand backCommand;
        private ICommand showStoragePathCommand;

        private string countryCode;
        private string licenseCode;
        private int selectedCardType;
        private bool isServiceEnabled = false;
        private int offline;
        private int personalization;
        private string clubDgv;
        private int fixBooking;
        private string comPort;
        private int negativeBookingAllowed;
        private int setCardValidity;

        public int SetCardValidity
        {
            get => setCardValidity;
            set => SetProperty(ref setCardValidity, value);
        }
        public int NegativeBookingAllowed
        {
            get => negativeBookingAllowed;
            set => SetProperty(ref negativeBookingAllowed, value);
        }
        public string ComPort
        {
            get => comPort;
            set => SetProperty(ref comPort, value);
        }
        
        public string ClubDgv
        {
            get => clubDgv;
            set => SetProperty(ref clubDgv, value);
        }

        public int FixBooking
        {
            get => fixBooking;
            set => SetProperty(ref fixBooking, value);
        }

        public int Personalization
        {
            get => personalization;
            set => SetProperty(ref personalization, value);
        }

        public int Offline
        {
            get => offline;
            set => SetProperty(ref offline, value);
        }

        public string LicenseCode
        {
            get => licenseCode;
            set => SetProperty(ref licenseCode, value);
        }

        public string CountryCode
        {
            get => countryCode;
            set => SetProperty(ref countryCode, value);
        }

        public int SelectedCardType
        {
            get => selectedCardType;
            set => SetProperty(ref selectedCardType, value);
        }

        /// <summary>
        /// Each command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand SaveCommand => saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand));

        public ICommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
        public ICommand ShowStoragePathCommand => showStoragePathCommand ?? (showStoragePathCommand = new DelegateCommand(ExecuteShowStoragePathCommand));

        /// <summary>
        /// Saves first, so the storage path view opens with the current edits persisted.
        /// </summary>
        private void ExecuteShowStoragePathCommand()
        {
            SaveCommandAsync();

            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];

            // The storage path view model comes from the container. Its view is added to the main
            // region, and the region manager returned by Add is handed to it so its own
            // ScopedRegionManager setter can place the header before the view is activated.
            var viewModel = containerProvider.Resolve<IStoragePathViewModel>();
            IRegionManager generalRegionManager = region.Add(viewModel.View);
            viewModel.ScopedRegionManager = generalRegionManager;

            region.Activate(viewModel.View);
        }

        private void ExecuteBackCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            region.TryActivateViewModel<ISettingsMenuViewModel>();
        }

        /// <summary>
        /// Runs as async void from the command. ConfigureAwait(true) resumes on the captured
        /// context, so the header message is set there. After a 1500 ms pause the view navigates
        /// back to the settings menu.
        /// </summary>
        private async void ExecuteSaveCommand()
        {
            await SaveCommandAsync().ConfigureAwait(true);
            headerViewModel.Message = "Erfolgreich gespeichert";
            await Task.Delay(1500);
            BackCommand.Execute(null);
        }

        /// <summary>
        /// Keeps a copy of the license code in LicenseKey.txt inside a fixed subfolder of the
        /// user's local application data folder, and creates the folder if it is missing.
        /// </summary>
        private void SetLicenseKey()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var filePath = Path.Combine(folder, "SC-Cash");

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            string licensepath = Path.Combine(filePath, "LicenseKey.txt");
            string OldLicenseValue = string.Empty;

            if (File.Exists(licensepath))
            {
                OldLicenseValue = File.ReadAllText(licensepath);
            }

            // The file is rewritten only when its text differs from LicenseCode. A missing file
            // counts as empty text, so any non-empty code gets written.
            if (OldLicenseValue != LicenseCode)
            {
                File.WriteAllText(licensepath, LicenseCode);
            }
        }

        /// <summary>
        /// The license file is written synchronously on the caller's thread before the returned
        /// task starts. The repository writes, controller updates and event publishing then run on
        /// a task-pool thread, so event subscribers are called from that thread.
        /// </summary>
        private Task SaveCommandAsync()
        {
            SetLicenseKey();

            return Task.Factory.StartNew(() =>
            {
                // Each key here must match the one read in OnActivated. For example, the card
                // validity is stored as SetCardValidDate and the port as COM-Port, so renaming a
                // key on one side only loses the saved value.
                settingRepository.SetKey(ConfigNames.CountryCode, CountryCode);
                settingRepository.SetKey(ConfigNames.LicenseKey, LicenseCode);
                settingRepository.SetKey("CardType", SelectedCardType);
                settingRepository.SetKey("Offline", Offline);
                settingRepository.SetKey("Personalization", Personalization);
                settingRepository.SetKey("ClubDgv", ClubDgv);
                settingRepository.SetKey("FixBooking", FixBooking);
                settingRepository.SetKey("COM-Port", ComPort);
                settingRepository.SetKey("NegativeBookingAllowed", NegativeBookingAllowed);
                settingRepository.SetKey("SetCardValidDate", SetCardValidity);
                
                // The controller values are updated before the events are published, so handlers
                // of ChangedLicenseEvent already read the new country and license from it.
                appController.CountryCode = CountryCode;
                appController.LicenseKey = LicenseCode;

                Aggregator.GetEvent<ChangedLicenseEvent>().Publish();
                // The validity value travels as the event payload.
                Aggregator.GetEvent<SetCardValidDateEvent>().Publish(SetCardValidity);
            });
        }

        public CommonOptionsViewModel(ICommonOptionsView view, IRegionManager regionManager, IHeaderViewModel headerViewModel, ISettingRepository settingRepository,
            IController appController, IContainerProvider containerProvider, IAuthenticationService authenticationService,
            IDebugServices debugServices)
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            // Clears any message the shared header still shows from the previous view.
            this.headerViewModel.Message = "";
            this.settingRepository = settingRepository;
            this.appController = appController;
            this.containerProvider = containerProvider;
            this.authenticationService = authenticationService;
            this.debugServices = debugServices;

            View = view;
            View.ViewModel = this;
            // The handler runs on every activation change; OnActivated itself ignores
            // deactivation.
            this.IsActiveChanged += (s, o) => { OnActivated(); };
        }

        /// <summary>
        /// Loads the settings one after another, and each await finishes before the next read
        /// starts. The defaults are Contactless for the card type, COM1 for the port and 0 for the
        /// integer flags. Country, license and ClubDgv get whatever GetKey returns without a
        /// default.
        /// </summary>
        private async void OnActivated()
        {
            if (IsActive)
            {
                CountryCode = await settingRepository.GetKey<string>(ConfigNames.CountryCode);
                LicenseCode = await settingRepository.GetKey<string>(ConfigNames.LicenseKey);
                SelectedCardType = await settingRepository.GetKey<int>("CardType", (int)EnumCardType.Contactless);
                Offline = await settingRepository.GetKey<int>("Offline", 0);
                ClubDgv = await settingRepository.GetKey<string>("ClubDgv");
                Personalization = await settingRepository.GetKey<int>("Personalization", 0);
                FixBooking = await settingRepository.GetKey<int>("FixBooking", 0);
                ComPort = await settingRepository.GetKey<string>("COM-Port", "COM1");
                NegativeBookingAllowed = await settingRepository.GetKey<int>("NegativeBookingAllowed", 0);
                SetCardValidity = await settingRepository.GetKey<int>("SetCardValidDate", 0);

                // Service options are enabled only for an authenticated user whose name equals
                // Service exactly, as an ordinal, case-sensitive comparison. Any other user, or no
                // login, turns them off.
                if (authenticationService.IsUserAuthenticated() && authenticationService.User == "Service") IsServiceEnabled = true;
                else IsServiceEnabled = false;
            }
        }

        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            set
            {
                // Assumes a non-null manager that has a region named Header; the shared header
                // view is added to that region and activated.
                SetProperty(ref scopedRegionManager, value);

                IRegion region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }

        public bool IsServiceEnabled
        {
            get => isServiceEnabled;
            set => SetProperty(ref isServiceEnabled, value);
        }
    }

}
