/*
 * Writes a blacklist of card numbers to a card through the terminal service. When the view becomes
 * active it loads the blacklist, sorted by card number, and fills three message lines: how many
 * numbers there are, and a capacity note that depends on the stored card type. A save reads block
 * 1 of the card and checks its acceptance code against the controller's country code and license
 * key. It then writes a slice of the list on a background worker and returns an integer result
 * code, which the completion handler turns into messages and the next card state. The nextCard
 * field carries state from one save to the next. A contact card takes 22 numbers, so a longer list
 * needs a second card in a later save; a contactless card takes up to 84 numbers in one write.
 */
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Enums;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using Prism.Commands;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Contracts.Extensions;

namespace SettingsModule.ViewModels
{
    using SettingsModule = global::SettingsModule;
    /// <summary>
    /// Links itself to the view in the constructor and reloads the blacklist and messages each time
    /// it becomes active.
    /// </summary>
    public class BlacklistCardViewModel : ExtendedViewModelBase, IBlacklistCardViewModel
    {
        private readonly IBlacklistCardRepository blacklistRepository;
        private readonly IController appController;
        private readonly ISettingRepository settingRepository;
        private readonly IHeaderViewModel headerViewModel;
        private readonly ITerminalService terminalService;
        private readonly IRegionManager parentRegionManager;

        private ICommand loadedCommand;

        /// <summary>
        /// Loaded on activation and sorted by card number. Saves slice it with Take and Skip, so
        /// this order decides which numbers go on the first card and which on the second.
        /// </summary>
        private List<BlacklistCard> blacklist;
        /// <summary>
        /// Starts true so saving is possible at once. A save clears it, and the completion handler
        /// sets it again after every outcome.
        /// </summary>
        private bool readyToWrite = true;
        private string blackMessageZeileOne;
        private string blackMessageZeileTwo;
        private string blackMessageZeileThird;
        private ICommand backCommand;
        private ICommand saveCommand;
        /// <summary>
        /// Starts at 0, which the code treats like 1 because every check uses nextCard &lt;= 1. It
        /// becomes 2 only after a contact first card holding 22 of more than 22 numbers is written
        /// and the user confirms with OK; other outcomes set it back to 1.
        /// </summary>
        private int nextCard;
        public bool ReadyToWrite
        {
            get => readyToWrite;
            set => SetProperty(ref readyToWrite, value);
        }
        public string BlackMessageZeileOne
        {
            get => blackMessageZeileOne;
            set => SetProperty(ref blackMessageZeileOne, value);
        }
        public string BlackMessageZeileTwo
        {
            get => blackMessageZeileTwo;
            set => SetProperty(ref blackMessageZeileTwo, value);
        }
        public string BlackMessageZeileThird
        {
            get => blackMessageZeileThird;
            set => SetProperty(ref blackMessageZeileThird, value);
        }
        /// <summary>
        /// Each command is created on first access and then cached in its field.
        /// </summary>
        public ICommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
        public ICommand LoadedCommand => loadedCommand ?? (loadedCommand = new DelegateCommand(ExecuteLoadedCommand));
        public ICommand SaveCommand => saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand));

        /// <summary>
        /// Reads the "CardType" setting with Contactless as its default, so a missing setting
        /// counts as contactless.
        /// </summary>
        private async Task<bool> IsKontaktlos()
        {
            return await settingRepository.GetKey<int>("CardType", (int)EnumCardType.Contactless) == (int)EnumCardType.Contactless;
        }
        private void ExecuteBackCommand()
        {
            // Drops any pending second card, so the next save after returning starts again with a
            // first card.
            nextCard = 1;
            var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            region.TryActivateViewModel<ISettingsMenuViewModel>();
        }
        private async void ExecuteLoadedCommand()
        {
            blacklist = blacklistRepository.FindAll().OrderBy(t=>t.CardNumber).ToList();
            if (blacklist != null)
            {
                // Shows how many numbers will be written. The count is the whole list, even when
                // it is larger than one card can hold.
                BlackMessageZeileOne = $"{SettingsModule.Strings.SR.ResourceManager.GetString("AnzahlKartennummer zu übertragen")}: {blacklist.Count}.\n\n\n\n";
                var kontaktlos = await IsKontaktlos();
                // The limit shown depends on card type: 44 for contact cards (two cards of 22
                // each) and 84 for contactless.
                BlackMessageZeileTwo = !kontaktlos
                    ? SettingsModule.Strings.SR.ResourceManager.GetString("Achtung! Sie können maximal 44 Karten-Nr. übertragen.", Thread.CurrentThread.CurrentUICulture)
                    : SettingsModule.Strings.SR.ResourceManager.GetString("Achtung! Sie können maximal 84 Karten-Nr. übertragen.", Thread.CurrentThread.CurrentUICulture);
                BlackMessageZeileThird = SettingsModule.Strings.SR.ResourceManager.GetString("Bitte löschen Sie gegebenenfalls schon eingezogene Karten aus der Blacklist.", Thread.CurrentThread.CurrentUICulture);
            }
        }

        /// <summary>
        /// Returns true when the card is rejected; in that case it has already set the header
        /// message and cleared the busy flag. For a code starting with "K", characters 4 to 7 must
        /// equal CountryCode and characters 8 to 15 must equal LicenseKey. A code starting with
        /// "IP" passes without checks, and any other prefix is rejected.
        /// </summary>
        private bool TestIfInvalidCard(string ccAcceptance)
        {
            if (ccAcceptance.StartsWith("K"))
            {
                if (appController.CountryCode != ccAcceptance.Substring(4, 4))
                {
                    headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Unbekannte Karte Code0001", Thread.CurrentThread.CurrentUICulture);
                    headerViewModel.IsBusy = false;
                    return true;
                }
                if (appController.LicenseKey != ccAcceptance.Substring(8, 8))
                {
                    headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Unbekannte Karte! Code:0002", Thread.CurrentThread.CurrentUICulture);
                    headerViewModel.IsBusy = false;
                    return true;
                }
            }
            else if (ccAcceptance.StartsWith("IP"))
            {
            }
            else
            {
                headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Ungültige Karte!", CultureInfo.CurrentUICulture);
                headerViewModel.IsBusy = false;
                return true;
            }
            return false;
        }
        private string GetCardLicenseData()
        {
            // Padding to at least 16 characters keeps Substring(8, 8) in TestIfInvalidCard within
            // range when the block is shorter.
            var readKey = terminalService.ReadBlock(1).PadLeft(16, '0');
            var acceptanceCode = StringHelper.ReverseString(readKey);
            return acceptanceCode;
        }

        private void ExecuteSaveCommand()
        {
            // Disables saving and marks the header busy before the card is read. A rejected card
            // restores ReadyToWrite here, and TestIfInvalidCard clears the busy flag.
            ReadyToWrite = false;
            headerViewModel.IsBusy = true;
            var ccAcceptance = GetCardLicenseData();

            if (TestIfInvalidCard(ccAcceptance))
            {
                ReadyToWrite = true;
                return;
            }
            using var bw = new BackgroundWorker();
            // Task.Run(...).Wait() blocks the worker thread until the async write has finished.
            // This ensures s.Result is set before DoWork returns, so RunWorkerCompleted has a
            // result to read.
            bw.DoWork += (o, s) => Task.Run(async () =>
            {
                if (blacklist != null && blacklist.Count >= 0)
                {
                    bool res = false;
                    // First card: a contactless card gets the first 84 numbers, a contact card the
                    // first 22.
                    if (nextCard <= 1)// Primäre/1. Karte schreiben
                    {
                        ReadyToWrite = false;
                        if (await IsKontaktlos())
                            res = terminalService.WriteBlacklist(blacklist.Take(84), 1);
                        else
                            res = terminalService.WriteBlacklist(blacklist.Take(22), 1);
                        ReadyToWrite = false;
                    }
                    else // Sekundäre/2. Karte schreiben
                    {
                        ReadyToWrite = false;
                        // Second card, reached only when nextCard is 2. A contact card gets
                        // numbers 23 to 44; with 30 numbers that is 8. Result 0 means success and
                        // 1 means failure. The early return skips the code 2 and 3 handling below.
                        if (await IsKontaktlos())
                            res = terminalService.WriteBlacklist(blacklist.Take(84), 1);
                        else
                            res = terminalService.WriteBlacklist(blacklist.Skip(22).Take(22), 1);
                        if (res)
                        {
                            s.Result = 0;// Erfolg alle Nummern schreiben
                        }
                        else
                        {
                            s.Result = 1;// Abbruch beim 2. Durchgang
                        }
                        ReadyToWrite = false;
                        return;
                    }

                    if (res)
                    {
                        // Code 2 covers both a finished write and a first contact card that still
                        // needs a second one; the completion handler tells them apart by list size
                        // and nextCard.
                        if (blacklist.Count > 22 && !await IsKontaktlos() && nextCard <= 1)
                        {
                            s.Result = 2;// Abbruch und Warten auf 2. Karte dann weiter...
                            return;
                        }
                        else
                        {
                            s.Result = 2;// Erfolg
                            return;
                        }
                    }
                    else
                        s.Result = 3;// Abbruch
                }
                else
                    s.Result = 4;// Keine entsprechende Karte
            }).Wait();
            bw.WorkerSupportsCancellation = true;
            // BackgroundWorker raises this event on the thread that started the worker, here the
            // UI thread, so message boxes and bound properties are updated there. Because the
            // handler is async, the code after each await in the switch also runs before the final
            // reset.
            bw.RunWorkerCompleted += async (s, e) =>
            {
                try
                {
                    // Clears any message left by an earlier attempt before the result is shown.
                    headerViewModel.Message = string.Empty;
                    // If DoWork threw, reading e.Result throws, and the catch reports the write as
                    // aborted.
                    var resultCode = int.Parse(e.Result.ToString());
                    switch (resultCode)
                    {
                        // Code 0: both contact cards, or a contactless card on a second pass, were
                        // written successfully.
                        case 0:
                            nextCard = 1; // Erfolg alle Nummern geschrieben
                            if (await IsKontaktlos())
                            {
                                MessageBox.Show(SettingsModule.Strings.SR.ResourceManager.GetString("Schreibvorgang abgeschlossen!", Thread.CurrentThread.CurrentUICulture),
                                    "", MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                            }
                            else
                            {
                                var nummern = 0;
                                var msgPart2 = "";
                                if (blacklist.Count > 22)
                                {
                                    // This counts the numbers written to the second card; with 30
                                    // numbers it reports 8, with more than 44 it reports 22.
                                    nummern = Math.Min(blacklist.Count - 22, 22);
                                }
                                var meldung1 = $"{nummern} {SettingsModule.Strings.SR.ResourceManager.GetString("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 2 und stecken sie als 2. in den Ballautomat!", Thread.CurrentThread.CurrentUICulture)}\n\n{msgPart2}";

                                MessageBox.Show(meldung1,
                                    "", MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                            }

                            break;

                        // Code 1: writing the second card failed, so the next save starts again
                        // with a first card.
                        case 1:
                            nextCard = 1;
                            MessageBox.Show(SettingsModule.Strings.SR.ResourceManager.GetString("Schreibvorgang der 2. Karte abgebrochen", Thread.CurrentThread.CurrentUICulture),
                                "", MessageBoxButton.OK, MessageBoxImage.Information);
                            break;

                        case 2:// 1./2. Karte(n - bei Kontaktlos) Schreibvorgang Abgeschlossen => Weiter mit Karte 2 (nur bei kontaktbasiert)
                            // Code 2: a first card was written. For a contact card holding more
                            // than 22 numbers, the user's answer decides whether the next save
                            // writes the second card.
                            var meldung = string.Empty;
                            if (!await IsKontaktlos())
                            {
                                int nummern = 0;
                                string msgPart1 = string.Empty;
                                if (blacklist.Count > 22)
                                {
                                    if (nextCard <= 1)
                                        nummern = 22; // Es sind mehr als 22 Nummern, also schreibe 22 Nummer
                                    else
                                        nummern = blacklist.Count - 22;
                                    msgPart1 =  SettingsModule.Strings.SR.ResourceManager.GetString("Stecken Sie bitte die 2. Karte!", Thread.CurrentThread.CurrentUICulture);
                                    
                                }
                                else
                                {
                                    msgPart1 = string.Empty;
                                    nummern = blacklist.Count;
                                }

                                meldung = $"{nummern} {SettingsModule.Strings.SR.ResourceManager.GetString("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 1 und stecken sie als 1. in den Ballautomat!", Thread.CurrentThread.CurrentUICulture)}\n\n{msgPart1}";

                                if (blacklist.Count > 22) // Es sind mehr als 22, dann soll man auf 2 Karte warten
                                {
                                    meldung = meldung ?? "";
                                    // Cancel keeps nextCard at 1, so the next save rewrites a
                                    // first card. OK sets it to 2, so the next save writes the
                                    // second slice. Example: with 30 numbers the first save
                                    // reports 22, OK is pressed, and the second save writes 8 and
                                    // returns code 0.
                                    if (MessageBoxResult.Cancel == MessageBox.Show(meldung,
                                        "", MessageBoxButton.OKCancel, MessageBoxImage.Information))
                                    {
                                        nextCard = 1; // weiter mit Erste Karte
                                        ReadyToWrite = false;
                                    }
                                    else
                                    {
                                        nextCard = 2; // weiter mit Zweite Karte
                                    }
                                    ReadyToWrite = true;
                                }
                                else
                                {
                                    // The list fits on one card, so the next save writes a first card again.
                                    meldung = $"{nummern} {SettingsModule.Strings.SR.ResourceManager.GetString("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 1 und stecken sie als 1. in den Ballautomat!", Thread.CurrentThread.CurrentUICulture)}\n\n{msgPart1}";
                                    if (MessageBoxResult.OK == MessageBox.Show(meldung,
                                        "", MessageBoxButton.OKCancel, MessageBoxImage.Information))
                                    {
                                        nextCard = 1; // weiter mit Erste Karte
                                        ReadyToWrite = false;
                                    }
                                    else
                                    {
                                        nextCard = 1; // weiter mit Erste Karte
                                    }
                                }
                            }
                            else
                            {
                                // The reported count is capped at 84 because only the first 84
                                // numbers were written; for example, 100 numbers reports 84.
                                meldung = $"{(blacklist.Count > 84 ? 84 : blacklist.Count)} {SettingsModule.Strings.SR.ResourceManager.GetString("Nummern wurden geschrieben.", Thread.CurrentThread.CurrentUICulture)}\n\n{string.Empty}";
                                nextCard = 1;
                                ReadyToWrite = false;
                                MessageBox.Show(meldung,
                                    "", MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                            }
                            break;

                        // Code 3: writing the first card failed.
                        case 3:
                            nextCard = 1;
                            MessageBox.Show(SettingsModule.Strings.SR.ResourceManager.GetString("Schreibvorgang abgebrochen", Thread.CurrentThread.CurrentUICulture),
                                "", MessageBoxButton.OK,
                                MessageBoxImage.Information);
                            break;

                        // Code 4 shows no message box; the header message was already cleared
                        // above.
                        case 4:
                            nextCard = 1;
                            break;

                        case 5:
                            nextCard = 1;
                            break;
                    }
                }
                catch
                {
                    // An exception anywhere in the switch, including result parsing and message
                    // boxes, is reported in the header as an aborted write.
                    headerViewModel.Message = SettingsModule.Strings.SR.ResourceManager.GetString("Schreibvorgang abgebrochen", Thread.CurrentThread.CurrentUICulture);
                }
                // Saving is enabled again and the header is no longer busy after every outcome,
                // including an exception in the handler.
                ReadyToWrite = true;
                headerViewModel.IsBusy = false;
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Takes the terminal service from the controller, links the view in both directions, and
        /// reloads on every activation through IsActiveChanged.
        /// </summary>
        public BlacklistCardViewModel(IBlacklistCardView view, IBlacklistCardRepository blacklistRepository, IController appController, ISettingRepository settingRepository, IHeaderViewModel headerViewModel, IRegionManager regionManager, IDebugServices debugServices)
        {
            parentRegionManager = regionManager;
            this.blacklistRepository = blacklistRepository;
            this.appController = appController;
            this.settingRepository = settingRepository;
            this.headerViewModel = headerViewModel;
            // The terminal service is read once here, so every later read and write uses this
            // instance.
            terminalService = appController.TerminalService;

            View = view;
            View.ViewModel = this;

            IsActiveChanged += (s, o) =>
            {
                OnActivated();
            };
        }

        private void OnActivated()
        {
            // IsActiveChanged fires on both activation and deactivation, so loading happens only
            // when the view becomes active. This refreshes the list and counts each time the view
            // is shown.
            if (IsActive)
            {
                // ExecuteLoadedCommand is async void. The count line is set at once, but the
                // second and third lines are set after the card type setting has been read.
                LoadedCommand.Execute(null);
            }
        }

        private IRegionManager scopedRegionManager;
        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            // Needs a region manager that is not null and has a region named "Header". Each
            // assignment adds the header view to that region and activates it.
            set
            {
                SetProperty(ref scopedRegionManager, value);
                var headerRegion = scopedRegionManager.Regions["Header"];
                headerRegion.Add(headerViewModel.View);
                headerRegion.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }
    }
}
