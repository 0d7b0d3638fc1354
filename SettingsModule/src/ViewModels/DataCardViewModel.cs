/*
 * Creates a data card on the terminal's reader after the user confirms. It checks that an RF
 * reader holds a suitable card, fetches the next card number for the current license from the
 * protocol repository, and writes the country code, the license and that number to the card.
 * Progress shows through the shared header's busy flag and message and through IsIndeterminate.
 * DoEvents pushes the dispatcher so these changes render while the work runs on the UI thread.
 * Back returns to the settings menu.
 */
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Enums;
using Contracts.Helpers;
using Contracts.Repositories;
using Contracts.Regions;
using Contracts.Services;
using Prism.Commands;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SettingsModule.ViewModels
{
    using SettingsModule = global::SettingsModule;
    public class DataCardViewModel : ExtendedViewModelBase, IDataCardViewModel
    {
        private readonly IRegionManager parentRegionManager;
        private readonly IHeaderViewModel headerViewModel;
        private readonly IController appController;
        private readonly ITerminalService terminalService;
        private readonly IProtocolRepository protocolRepository;
        private readonly IDebugServices debugServices;
        private readonly ISettingRepository settingRepository;
        private IRegionManager scopedRegionManager;
        private ICommand backCommand;
        private ICommand deleteDataCardCommand;
        private int percentage;

        private bool isIndeterminate;

        public bool IsIndeterminate
        {
            get => isIndeterminate;
            set => SetProperty(ref isIndeterminate, value);
        }

        public int Percentage
        {
            get => percentage;
            set => SetProperty(ref percentage, value);
        }

        public ICommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
        public ICommand DeleteDataCardCommand => deleteDataCardCommand ?? (deleteDataCardCommand = new DelegateCommand(ExecuteDeleteDataCardCommand));

        /// <summary>
        /// Synchronously invokes an empty delegate at Background priority. The call returns only
        /// after the dispatcher has handled queued work of higher priority, such as layout and
        /// rendering. Without an application it does nothing.
        /// </summary>
        public static void DoEvents()
        {
            if (Application.Current != null) Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
        private string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", " ");
        }
        /// <summary>
        /// Every user-visible text is looked up in the module's resources by its German wording,
        /// for the current UI culture. ResourceManager.GetString returns null for a key it cannot
        /// find.
        /// </summary>
        private async void ExecuteDeleteDataCardCommand()
        {
            if (MessageBox.Show(SettingsModule.Strings.SR.ResourceManager.GetString("Wollen Sie wirklich den Vorgang starten?", Thread.CurrentThread.CurrentUICulture), "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                headerViewModel.IsBusy = true;
                IsIndeterminate = true;
                debugServices.SetDebug("Erstellen Datenkarte beginnt...", null);
                bool isNoDataCard = false;

                // Two passes give the busy indicator a chance to appear before the reader is
                // touched.
                DoEvents();
                DoEvents();

                headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Vorgang läuft", Thread.CurrentThread.CurrentUICulture);
                DoEvents();

                //prüfen ob diese überhaupt eine normale Datenkarte ist:
                if (terminalService.CurrentTerminal.Contains("-RF"))
                {
                    // Only readers whose name contains -RF get this check. Block 1 is read and
                    // must end with the text 41 44; otherwise the operation stops, clears the busy
                    // state and tells the user to remove the card.
                    debugServices.SetDebug("Leser enthält '-RF' in Bezeichnung", terminalService.CurrentTerminal);
                    DoEvents();
                    string ccAcceptance = terminalService.ReadBlock(1);
                    DoEvents();

                    if (!ccAcceptance.EndsWith("41 44"))
                    {
                        debugServices.SetDebug("keine Datenkarte gefunden: " + ccAcceptance, ccAcceptance);
                        isNoDataCard = true;
                        headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Vorgang abgebrochen. Bitte Karte ziehen", Thread.CurrentThread.CurrentUICulture);
                        debugServices.SetDebug("Vorgang abgebrochen", null);
                        headerViewModel.IsBusy = false;
                        IsIndeterminate = false;
                        return;
                    }
                }

                // The next number is requested per license key and then padded with zeros to eight
                // digits. For example, 42 becomes 00000042, while a number of nine or more digits
                // is passed on unchanged.
                long nummer = await protocolRepository.GetNextDataCardNumber(appController.LicenseKey);
                debugServices.SetDebug("Datenkarten-Nr.: " + nummer, null);

                // The semaphore starts with a count of 0 and a maximum of 1, and is handed to the
                // terminal write.
                SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);

                DoEvents();
                bool res = await terminalService.WriteDatenkarte(1, appController.CountryCode, appController.LicenseKey, nummer.ToString().PadLeft(8, '0'), semaphore);
                DoEvents();

                // A failed write is reported as such, and that message stays in the header.
                if (res)
                {
                    headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Vorgang beendet. Bitte Karte ziehen", Thread.CurrentThread.CurrentUICulture);
                    headerViewModel.IsBusy = false;
                }
                else
                {
                    headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Schreibvorgang fehlgeschlagen", Thread.CurrentThread.CurrentUICulture);
                    headerViewModel.IsBusy = false;
                }
                // IsIndeterminate is cleared on both outcomes. Thread.Sleep then blocks the
                // calling thread for one second, so the result text stays visible before a success
                // is replaced.
                IsIndeterminate = false;
                Thread.Sleep(1000);
                // isNoDataCard is only set on the path that already returned, so after a written
                // card this always shows "Karte ziehen".
                if (res) headerViewModel.Message = isNoDataCard ? SettingsModule.Strings.SR.ResourceManager.GetString("Keine Datenkarte gesteckt", Thread.CurrentThread.CurrentUICulture) : SettingsModule.Strings.SR.ResourceManager.GetString("Karte ziehen", Thread.CurrentThread.CurrentUICulture);
                headerViewModel.IsBusy = false;
            }
            else
            {
                // Answering No leaves the card untouched and only reports the cancel.
                headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Vorgang abgebrochen", Thread.CurrentThread.CurrentUICulture);
                headerViewModel.IsBusy = false;
            }
        }

        private void ExecuteBackCommand()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            region.TryActivateViewModel<ISettingsMenuViewModel>();
        }

        public DataCardViewModel(IDataCardView view, IRegionManager regionManager, IHeaderViewModel headerViewModel, IController appController, IProtocolRepository protocolRepository, IDebugServices debugServices, ISettingRepository settingRepository)
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.appController = appController;
            // The terminal service is taken from the controller once, at construction.
            terminalService = appController.TerminalService;
            this.protocolRepository = protocolRepository;
            this.debugServices = debugServices;
            this.settingRepository = settingRepository;

            this.headerViewModel.Message = "";

            View = view;
            View.ViewModel = this;
            this.IsActiveChanged += (s, o) => { OnActivated(); };
        }

        /// <summary>
        /// Activation needs no reload here; the handler wired in the constructor calls this empty
        /// method.
        /// </summary>
        private void OnActivated() { }

        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            set
            {
                // Expects a manager with a Header region; the shared header view is added there
                // and activated.
                SetProperty(ref scopedRegionManager, value);

                IRegion region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }
    }

}
