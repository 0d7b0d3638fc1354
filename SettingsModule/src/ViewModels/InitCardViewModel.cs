/*
 * Reads and writes an initialization card through ITerminalService. ReadExecute pulls the card's
 * fields into the bound properties. SaveExecute checks the inserted card against the controller's
 * CountryCode and LicenseKey, then a BackgroundWorker writes the fields back. Prices are kept
 * twice, as culture-formatted text (Preis1a to Preis4a) and as decimals (Preis1 to Preis4); the
 * text setters parse into the decimals, and the write path turns the decimals into four-digit cent
 * strings. Each activation runs LoadedCommand, which reloads prices, Mobilfunknummer and SmsIndex
 * from ISettingRepository; when IsTuerleser is true, saving goes through SaveTuerExecute and
 * WriteWork, otherwise through WriteWork2.
 */
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Microsoft.VisualBasic;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using SettingsModule.Strings;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SettingsModule.ViewModels
{
    /// <summary>
    /// Holds the card form's state for the view given to the constructor; the view is cast to
    /// Views.InitCardView in several places, so only that concrete view works with this class.
    /// </summary>
    public class InitCardViewModel : ExtendedViewModelBase, IInitCardViewModel, IViewModelFirst
    {
        #region Fields

        /// <summary>
        /// Set through ScopedRegionManager, whose setter places the header view into this manager's
        /// "Header" region.
        /// </summary>
        private IRegionManager scopedRegionManager;
        private IHeaderViewModel headerViewModel;
        /// <summary>
        /// Region manager passed to the constructor; BackExecute uses its main content region to
        /// return to the settings menu.
        /// </summary>
        private IRegionManager parentRegionManager;
        private readonly IContainerProvider containerProvider;
        private readonly Contracts.ContentServices.Authentication.IAuthenticationService authenticationService;
        private readonly ISettingRepository settingRepository;
        private readonly IController appController;
        private readonly IDebugServices debugServices;
        private readonly ITerminalService terminalService;
        /// <summary>
        /// Cleared when a save starts and set again on every end of a save, success or failure, so
        /// it can gate the write controls.
        /// </summary>
        private bool readyToWrite = false;
        private bool isLadedatenDelete;
        private Visibility serviceEnabled;
        /// <summary>
        /// Reader number as decimal text; it is parsed with int.Parse and written to the card as
        /// hex, so it must stay an integer string.
        /// </summary>
        private string leser = "1";
        /// <summary>
        /// Puls, Pause and Takt are joined in that order into one six-character string for the
        /// card, e.g. "09"+"07"+"01" gives "090701"; ReadExecute splits the same layout back into
        /// three pairs.
        /// </summary>
        private string _puls = "09";
        private string _pause = "07";
        private string _takt = "01";
        private decimal preis1;
        private decimal preis2;
        private decimal preis3;
        private decimal preis4;
        /// <summary>
        /// Text form of each price as shown in the view; the matching decimal field preis1 to
        /// preis4 is what gets stored and written.
        /// </summary>
        private string preis1aa = "0,00";
        private string preis2aa = "0,00";
        private string preis3aa = "0,00";
        private string preis4aa = "0,00";
        /// <summary>
        /// Passed by ref to ReadInitKarte, which can overwrite it directly.
        /// </summary>
        private string mobilfunknummer = "+4915100000000";
        /// <summary>
        /// A value of 31 or 33 makes IsOnDataStore true.
        /// </summary>
        private int smsIndex = 0;
        private ICommand saveCommand;
        private ICommand backCommand;
        private ICommand readCommand;
        private ICommand loadedCommand;
        private ICommand saveTuerCommand;
        private string _lblTuer;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Wires the view both ways and hooks IsActiveChanged, so all loading happens on
        /// activation, not here.
        /// </summary>
        public InitCardViewModel(IInitCardView view, IRegionManager regionManager,
            IHeaderViewModel headerViewModel, IContainerProvider containerProvider, Contracts.ContentServices.Authentication.IAuthenticationService authenticationService, ISettingRepository settingRepository, IController appController, IDebugServices debugServices)
        {
            this.parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.containerProvider = containerProvider;
            this.authenticationService = authenticationService;
            terminalService = appController.TerminalService;
            this.settingRepository = settingRepository;
            this.appController = appController;
            this.debugServices = debugServices;
            this.headerViewModel.Message = "";
            // The service user is recognised by user name only. OnActivated shows the service
            // fields only to the service user with the admin role.
            IsServiceEnabled = this.authenticationService.CurrentUser.UserName == "Service";

            View = view;
            View.ViewModel = this;

            // The event fires on both activation and deactivation; OnActivated itself filters for
            // IsActive.
            base.IsActiveChanged += (s, o) =>
            {
                OnActivated();
            };
        }

        /// <summary>
        /// Visibility of the service fields, recomputed from role and user name on each activation.
        /// </summary>
        public Visibility ServiceEnabled { get => serviceEnabled; set => SetProperty(ref serviceEnabled, value); }

        /// <summary>
        /// Each activation reloads the stored settings, so edits that were never saved are replaced
        /// on return to the page.
        /// </summary>
        private void OnActivated()
        {
            if (IsActive)
            {
                // ExecuteLoadedCommand is async void, so the visibility below is set before its
                // awaits finish.
                LoadedCommand.Execute(null);
                // A user without the admin role never sees the service fields.
                var isAdmin = (authenticationService.CurrentUser.Roles.Contains("AdminRole"));
                if (isAdmin)
                {
                    if (authenticationService.CurrentUser.UserName == "Service") ServiceEnabled = Visibility.Visible;
                    else ServiceEnabled = Visibility.Collapsed;
                }
                else ServiceEnabled = Visibility.Collapsed;
            }
        }

        #endregion

        #region Props

        /// <summary>
        /// Setting this adds the header view to the "Header" region and activates it there; the
        /// value must be non-null and contain that region, or the indexer throws. Each set calls
        /// Add again.
        /// </summary>
        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            set
            {
                SetProperty(ref scopedRegionManager, value);
                var headerRegion = scopedRegionManager.Regions["Header"];
                headerRegion.Add(headerViewModel.View);
                headerRegion.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }

        /// <summary>
        /// Chooses the door-reader path on save and lets the Leser setter update LblTuer; it raises
        /// no change notification.
        /// </summary>
        public bool IsTuerleser { get; set; }
        public decimal Seconds { get; set; }

        public string LblTuer { get => _lblTuer; set => SetProperty(ref _lblTuer, value); }
        public bool IsLadedatenDelete { get => isLadedatenDelete; set => SetProperty(ref isLadedatenDelete, value); }
        public string Preis4a
        {
            // Every setter for a price string also parses the text into its decimal partner, using
            // the current culture. Text that cannot be parsed throws after the string has already
            // been stored, so the two can differ; SaveExecute therefore parses the texts again.
            get => preis4aa; set
            {
                SetProperty(ref preis4aa, value);
                Preis4 = decimal.Parse(preis4aa);
            }
        }

        public string Preis3a
        {
            get => preis3aa; set
            {
                SetProperty(ref preis3aa, value);
                Preis3 = decimal.Parse(preis3aa);
            }
        }

        public string Mobilfunknummer { get => mobilfunknummer; set => SetProperty(ref mobilfunknummer, value); }
        public int SmsIndex { get => smsIndex; set => SetProperty(ref smsIndex, value); }

        public string Preis2a
        {
            get => preis2aa; set
            {
                SetProperty(ref preis2aa, value);
                Preis2 = decimal.Parse(preis2aa);
            }
        }

        public string Preis1a
        {
            get => preis1aa; set
            {
                SetProperty(ref preis1aa, value);
                Preis1 = decimal.Parse(preis1aa);
            }
        }
        public string Puls { get => _puls; set => SetProperty(ref _puls, value); }
        public string Pause { get => _pause; set => SetProperty(ref _pause, value); }
        public string Takt { get => _takt; set => SetProperty(ref _takt, value); }
        public bool ReadyToWrite { get => readyToWrite; set => SetProperty(ref readyToWrite, value); }

        public decimal Preis1 { get => preis1; set => SetProperty(ref preis1, value); }
        public decimal Preis2 { get => preis2; set => SetProperty(ref preis2, value); }
        public decimal Preis3 { get => preis3; set => SetProperty(ref preis3, value); }
        public decimal Preis4 { get => preis4; set => SetProperty(ref preis4, value); }

        public string Leser
        {
            get => leser;
            set
            {
                SetProperty(ref leser, value);
                // Changing the reader number reads its door label synchronously by blocking on the
                // repository task, with an empty-string default; the label replaces LblTuer only
                // when IsTuerleser is true.
                var tuerbezeichnung = Task.Run(() => settingRepository.GetKey<string>("Door " + leser, "")).Result;
                if (IsTuerleser) LblTuer = tuerbezeichnung;
            }
        }

        /// <summary>
        /// Set once in the constructor from the user name; ServiceEnabled is the visibility
        /// recomputed on each activation.
        /// </summary>
        public bool IsServiceEnabled { get => isServiceEnabled; set => SetProperty(ref isServiceEnabled, value); }

        /// <summary>
        /// Writes a door-reader card directly, without the price re-parse and retry that
        /// SaveExecute adds.
        /// </summary>
        public ICommand SaveTuer
        {
            get
            {
                return
                    saveTuerCommand ??
                        (saveTuerCommand = new DelegateCommand(SaveTuerExecute));
            }
        }

        public ICommand ReadCommand
        {
            get
            {
                return
                    readCommand ??
                        (readCommand = new DelegateCommand(ReadExecute));
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                return
                    loadedCommand ??
                        (loadedCommand = new DelegateCommand(ExecuteLoadedCommand));
            }
        }

        private bool isServiceEnabled;

        private async void ExecuteLoadedCommand()
        {
            // The cast requires View to be Views.InitCardView; index 1 of CmbTuer and 0 of
            // CmbLadedaten are reset on every load, and ReadExecute uses the same 0/1 mapping for
            // the door and Ladedaten flags.
            var v = (Views.InitCardView)View;
            v.CmbTuer.SelectedIndex = 1;
            v.CmbLadedaten.SelectedIndex = 0;
            try
            {
                // Stored prices come back as decimals and are formatted with two places in the
                // current culture, e.g. 2.5 becomes "2.50" or "2,50"; the Preis1a setter then
                // parses that text back into Preis1.
                Preis1a = string.Format("{0:0.00}", await settingRepository.GetKey<decimal>("Preis1", (decimal)0.00));
            }
            catch (Exception ex)
            {
                // A failed read or parse falls back to the text "0,00", which the setter parses
                // again under the current culture.
                Preis1a = "0,00";
            }
            try
            {
                Preis2a = string.Format("{0:0.00}", await settingRepository.GetKey<decimal>("Preis2", (decimal)0.00));
            }
            catch (Exception ex)
            {
                Preis2a = "0,00";
            }
            try
            {
                Preis3a = string.Format("{0:0.00}", await settingRepository.GetKey<decimal>("Preis3", (decimal)0.00));
            }
            catch (Exception ex)
            {
                Preis3a = "0,00";
            }
            try
            {
                Preis4a = string.Format("{0:0.00}", await settingRepository.GetKey<decimal>("Preis4", (decimal)0.00));
            }
            catch (Exception ex)
            {
                Preis4a = "0,00";
            }

            try
            {
                var mn = await settingRepository.GetKey<string>("Mobilfunknummer", "+4915100000000");
                // A stored null becomes an empty string; a failing read also leaves it empty, not
                // the default number.
                Mobilfunknummer = mn ?? "";
            }
            catch (Exception ex)
            {
                Mobilfunknummer = string.Empty;
            }
            try
            {
                SmsIndex = await settingRepository.GetKey<int>("SMSIndex", 0);
            }
            catch (Exception ex)
            {
                SmsIndex = 0;
            }
        }

        #endregion

        /// <summary>
        /// Reads the inserted card through ReadInitKarte's ref parameters into locals, then maps
        /// them onto the bound properties and the two combo boxes.
        /// </summary>
        private void ReadExecute()
        {
            bool isOnDataStore = false;
            var leser = string.Empty;
            var tuerleser = string.Empty;
            var ausgabezeit = string.Empty;
            var orginal = string.Empty;
            var eraser = string.Empty;
            var ladechek = string.Empty;

            var prs = string.Empty;
            var pr4 = string.Empty;
            var pulsPauseTakt = string.Empty;
            var ss = string.Empty;
            var isTuerleser = false;
            var deleteLadedaten = false;
            try
            {
                // Mobilfunknummer is filled straight into its backing field, so its change is
                // announced after the call.
                terminalService.ReadInitKarte(ref isOnDataStore, ref leser, ref tuerleser, ref ausgabezeit, ref orginal, ref eraser, ref ss, ref ladechek, ref prs,
                ref pr4, ref isTuerleser, ref pulsPauseTakt, ref deleteLadedaten, ref mobilfunknummer);
                RaisePropertyChanged(nameof(Mobilfunknummer));
                var v = (Views.InitCardView)View;
                // A true card flag selects index 0, false selects index 1.
                v.CmbTuer.SelectedIndex = isTuerleser ? 0 : 1;
                v.CmbLadedaten.SelectedIndex = deleteLadedaten ? 0 : 1;
                // The card holds the reader number as hex; "0A" becomes "10", and the Leser setter
                // then looks up that reader's door label.
                Leser = int.Parse(leser, NumberStyles.HexNumber).ToString();
                // Card prices are in ten-thousandths: "25000" / 10000 gives 2.5. Preis2, Preis3
                // and Preis4 come from ladechek, ausgabezeit and pr4 in that order.
                Preis1 = decimal.Parse(prs) / 10000;
                Preis2 = decimal.Parse(ladechek) / 10000;
                Preis3 = decimal.Parse(ausgabezeit) / 10000;
                Preis4 = decimal.Parse(pr4) / 10000;
                // Refreshing the text forms makes each setter parse them back into Preis1 to
                // Preis4 under the current culture.
                Preis1a = $"{Preis1:0.00}";
                Preis2a = $"{Preis2:0.00}";
                Preis3a = $"{Preis3:0.00}";
                Preis4a = $"{Preis4:0.00}";
                // Six characters are expected: "090701" gives Puls "09", Pause "07", Takt "01"; a
                // shorter string throws and lands in the catch.
                Puls = pulsPauseTakt.Substring(0, 2);
                Pause = pulsPauseTakt.Substring(2, 2);
                Takt = pulsPauseTakt.Substring(4, 2);
                MessageBox.Show(SR.Lesen_beendet);
            }
            catch (Exception)
            {

                // Any failure ends here, including a parse or Substring error after some
                // properties were already set; those keep their new values.
                headerViewModel.IsBusy = false;
                headerViewModel.Message = SR.Lesefehler;
            }
            return;
        }

        #region Commands

        public ICommand BackCommand
        {
            get
            {
                return
                    backCommand ??
                        (backCommand = new DelegateCommand(BackExecute));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return
                    saveCommand ??
                        (saveCommand = new DelegateCommand(SaveExecute));
            }
        }

        /// <summary>
        /// Returns to the settings menu by activating ISettingsMenuViewModel in the parent's main
        /// content region.
        /// </summary>
        private void BackExecute()
        {
            var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            region.TryActivateViewModel<ISettingsMenuViewModel>();
        }

        /// <summary>
        /// Stores the door label and all four prices, then checks the card before writing. A card
        /// whose first character is 'K' must carry CountryCode at positions 4 to 7 and LicenseKey
        /// at 8 to 15 of block 1; any other card must pass GetCustomerIdentification. On a mismatch
        /// it shows a coded message and re-enables writing without touching the card.
        /// </summary>
        private void SaveTuerExecute()
        {
            headerViewModel.IsBusy = true;
            // The label is keyed per reader, e.g. "Door 3", the same key the Leser setter and
            // GetTuerbezeichnung read.
            settingRepository.SetKey("Door " + Leser, LblTuer);
            settingRepository.SetKey("Preis1", Preis1);
            settingRepository.SetKey("Preis2", Preis2);
            settingRepository.SetKey("Preis3", Preis3);
            settingRepository.SetKey("Preis4", Preis4);
            // Shorter block text is left-padded with '0' to sixteen characters so the fixed
            // positions below exist; padding puts '0' first, so such a card is not taken as a 'K'
            // card.
            var cardType = terminalService.ReadBlock(1).PadLeft(16, '0');
            if (cardType.Substring(0, 2).StartsWith("K"))
            {
                if (appController.CountryCode != cardType.Substring(4, 4))
                {
                    headerViewModel.Message = SR.Unbekannte_Karte_Code0001;
                    headerViewModel.IsBusy = false;
                    ReadyToWrite = true;
                    return;
                }
                if (appController.LicenseKey != cardType.Substring(8, 8))
                {
                    headerViewModel.Message = SR.Unbekannte_Karte__Code_0002;
                    headerViewModel.IsBusy = false;
                    ReadyToWrite = true;
                    return;
                }
            }
            else
            {
                var kid = terminalService.GetCustomerIdentification(appController.CountryCode, appController.LicenseKey);
                if (!kid)
                {
                    headerViewModel.Message = SR.Unbekannte_Karte__Code_0003;
                    headerViewModel.IsBusy = false;
                    ReadyToWrite = true;
                    return;
                }
            }

            // The worker runs WriteWork off the UI thread and RunWorkerCompleted reports the
            // result, so this method returns while the write is still running.
            using (BackgroundWorker backgroundWorker = new BackgroundWorker())
            {
                backgroundWorker.DoWork += WriteWork;
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The result goes to the terminal service as the first write argument.
        /// </summary>
        private bool IsOnDataStore()
        {
            return SmsIndex == 31 || smsIndex == 33;
        }

        /// <summary>
        /// Runs the whole save at most twice: the first exception from parsing, storing settings,
        /// reading the card or starting the worker restarts the loop from the top, and a second one
        /// shows the write-failed message. Errors inside the background write do not reach this
        /// catch; RunWorkerCompleted2 reports them.
        /// </summary>
        private void SaveExecute()
        {
            var cnt = 0;
            while (true)
            {
                try
                {
                    // Writing stays disabled for the whole attempt; each return path below either
                    // hands it to a completion handler or sets it back.
                    ReadyToWrite = false;
                    headerViewModel.IsBusy = true;
                    // A price text that does not parse fails the save instead of writing the last
                    // price that did.
                    Preis1 = decimal.Parse(Preis1a);
                    Preis2 = decimal.Parse(Preis2a);
                    Preis3 = decimal.Parse(Preis3a);
                    Preis4 = decimal.Parse(Preis4a);
                    // Door-reader cards leave here for SaveTuerExecute, which does its own card
                    // check and writes through WriteWork; an exception thrown there still counts
                    // toward the retry.
                    if (IsTuerleser)
                    {
                        SaveTuerExecute();
                        return;
                    }

                    settingRepository.SetKey("Preis1", Preis1);
                    settingRepository.SetKey("Preis2", Preis2);
                    settingRepository.SetKey("Preis3", Preis3);
                    settingRepository.SetKey("Preis4", Preis4);
                    // SMSIndex is stored here before the card write and again by WriteWork2 after
                    // it.
                    settingRepository.SetKey("SMSIndex", SmsIndex);

                    var cardType = terminalService.ReadBlock(1).PadLeft(16, '0');
                    // Substring(0, 2).StartsWith("K") is true exactly when the first character is
                    // 'K'.
                    if (cardType.Substring(0, 2).StartsWith("K"))
                    {
                        if (appController.CountryCode != cardType.Substring(4, 4))
                        {
                            headerViewModel.Message = SR.Unbekannte_Karte_Code0001;
                            headerViewModel.IsBusy = false;
                            ReadyToWrite = true;
                            return;
                        }
                        if (appController.LicenseKey != cardType.Substring(8, 8))
                        {
                            headerViewModel.Message = SR.Unbekannte_Karte__Code_0002;
                            headerViewModel.IsBusy = false;
                            ReadyToWrite = true;
                            return;
                        }
                    }
                    else
                    {
                        // A false result stops the save with code 0003 before any card write.
                        var kid = terminalService.GetCustomerIdentification(appController.CountryCode, appController.LicenseKey);
                        if (!kid)
                        {
                            headerViewModel.Message = SR.Unbekannte_Karte__Code_0003;
                            headerViewModel.IsBusy = false;
                            ReadyToWrite = true;
                            return;
                        }
                    }

                    using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                    {
                        backgroundWorker.DoWork += WriteWork2;
                        backgroundWorker.WorkerSupportsCancellation = true;
                        backgroundWorker.RunWorkerCompleted += RunWorkerCompleted2;
                        backgroundWorker.RunWorkerAsync();
                    }
                    return;
                }
                catch (Exception)
                {
                    if (cnt == 0)
                    {
                        cnt = 1;
                        continue;
                    }
                    headerViewModel.Message = SR.Schreibvorgang_fehlgeschlagen;
                    headerViewModel.IsBusy = false;
                    ReadyToWrite = true;
                }
                return;
            }
        }

        /// <summary>
        /// Reads the label for the current reader, falling back to "Tür " plus the reader number,
        /// unlike the Leser setter whose fallback is empty.
        /// </summary>
        internal async Task<string> GetTuerbezeichnung()
        {
            return await settingRepository.GetKey<string>("Door " + Leser, "Tür " + Leser);
        }

        /// <summary>
        /// Runs on the worker thread and reads the view model's properties as they stand when it
        /// reaches them. Each price becomes cents padded to four digits and split into two pairs:
        /// 2.50 gives 250, "0250", "02 50". That layout holds up to 99.99; Convert.ToInt32 rounds
        /// half-cents to even, so 2.505 gives 250.
        /// </summary>
        private void WriteWork(object sender, DoWorkEventArgs e)
        {
            var cents = Convert.ToInt32(Preis1 * 100);
            string prc1 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis2 * 100);
            string prc2 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis3 * 100);
            string prc3 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis4 * 100);
            string prc4 = cents.ToString().PadLeft(4, '0');

            string blk15 = "0000";
            if (string.IsNullOrWhiteSpace(blk15))
            {
                blk15 = "0000";
            }
            blk15 = "FF FF";
            // "FF FF" already has five characters, so the padding and cut leave it as is.
            var blk15h = blk15.PadLeft(5, '0').Substring(0, 5);
            if (!IsOnDataStore())
            {
                if (IsTuerleser)
                {
                    // The reader number goes out as two hex digits: "10" becomes "A", padded to
                    // "0A". The door-reader call takes no Mobilfunknummer or SmsIndex.
                    terminalService.WriteInitKarteTuerleser(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                        blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                           "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                           (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete);
                }
                else
                {
                    terminalService.WriteInitKarte(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                        blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                                "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                                (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete, Mobilfunknummer, SmsIndex);
                }
            }
            else
            {
                if (IsTuerleser)
                {
                    terminalService.WriteInitKarteTuerleser(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                        blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                           "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                           (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete);
                }
                else
                {
                    terminalService.WriteInitKarte(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                        blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                                "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                                (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete, Mobilfunknummer, SmsIndex);
                }
            }

            // Reached only if the card write did not throw, so the settings hold the values that
            // were written.
            settingRepository.SetKey("SMSIndex", smsIndex);
            settingRepository.SetKey("Mobilfunknummer", Mobilfunknummer);
        }

        /// <summary>
        /// An exception thrown in WriteWork arrives here through e.Error and is reported as a
        /// failed write.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            headerViewModel.Message = e.Error != null ? SR.Schreibvorgang_fehlgeschlagen : SR.Schreibvorgang_abgeschlossen;
            ReadyToWrite = true;
            headerViewModel.IsBusy = false;
        }

        /// <summary>
        /// Same conversions as WriteWork, but always calls WriteInitKarte with Mobilfunknummer and
        /// SmsIndex, whatever IsTuerleser holds; SaveExecute starts it only for cards that are not
        /// door readers.
        /// </summary>
        private void WriteWork2(object sender, DoWorkEventArgs e)
        {
            var cents = Convert.ToInt32(Preis1 * 100);
            string prc1 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis2 * 100);
            string prc2 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis3 * 100);
            string prc3 = cents.ToString().PadLeft(4, '0');
            cents = Convert.ToInt32(Preis4 * 100);
            string prc4 = cents.ToString().PadLeft(4, '0');

            string blk15 = "0000";
            if (string.IsNullOrWhiteSpace(blk15))
            {
                blk15 = "0000";
            }
            blk15 = "FF FF";
            var blk15h = blk15.PadLeft(5, '0').Substring(0, 5);
            if (!IsOnDataStore())
            {
                terminalService.WriteInitKarte(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                    blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                            "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                            (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete, Mobilfunknummer, SmsIndex);
            }
            else
            {
                terminalService.WriteInitKarte(IsOnDataStore(), Conversion.Hex(int.Parse(Leser)).PadLeft(2, '0'),
                    blk15h, appController.CountryCode, appController.LicenseKey, (prc1.Substring(0, 2) + " " + prc1.Substring(2, 2)),
                            "01", (prc2.Substring(0, 2) + " " + prc2.Substring(2, 2)), (prc3.Substring(0, 2) + " " + prc3.Substring(2, 2)),
                            (prc4.Substring(0, 2) + " " + prc4.Substring(2, 2)), IsTuerleser, Puls + Pause + Takt, IsLadedatenDelete, Mobilfunknummer, SmsIndex);
            }

            settingRepository.SetKey("SMSIndex", smsIndex);
            settingRepository.SetKey("Mobilfunknummer", Mobilfunknummer);
        }


        /// <summary>
        /// Reports the outcome of WriteWork2 the same way RunWorkerCompleted does for WriteWork,
        /// re-enabling writing in both cases.
        /// </summary>
        private void RunWorkerCompleted2(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                headerViewModel.Message = SR.Schreibvorgang_fehlgeschlagen;
            }
            else
            {

                headerViewModel.Message = SR.Schreibvorgang_abgeschlossen;
            }
            ReadyToWrite = true;
            headerViewModel.IsBusy = false;
        }

        #endregion
    }
}
