/*
 * Drives the card-return screen. It reads a card through the terminal service and checks it. For
 * balance-carrying cards it books the remaining balance as a negative amount, writes a PDF receipt
 * and unlinks the card from its customer. ExecuteReadCardCommand is the main path: it calls
 * GetCardLicenseData and TestIfInvalidCard first, then GetCardData, BackExecute, the card data
 * service and CreateBeleg in turn. The header view model is shared state: most steps set its
 * message, busy flag and action flag, and ResetGui restores them. While the view is active,
 * OnActivated keeps subscriptions to ActionEvent and the card attach and eject events, and an
 * ActionEvent answer may open the newest receipt.
 */
using CardBackModule.Views.Interfaces;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.CardBack;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using iText.Forms;
using iText.Forms.Fields;
using iText.Kernel.Pdf;
using LiteDB;
using MongoDB.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation.Regions;
using System;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CardBackModule.ViewModels
{
    using CardBackModule = global::CardBackModule;
    public class CardBackViewModel : ExtendedViewModelBase, ICardBackViewModel
    {
        private string _colorBooking = "#FFE7D02F";
        private string _colorNewCardValue = "#FFF7EB9A";
        private readonly IRegionManager parentRegionManager;
        private readonly ILoggerFacade logger;
        private readonly IHeaderViewModel headerViewModel;
        private readonly ITerminalService terminalService;
        private readonly IAuthenticationService authenticationService;
        private readonly ICardDataService cardService;
        private readonly ISettingRepository settingRepository;
        private readonly IController appController;
        private IRegionManager scopedRegionManager;
        private string cardholders;
        private decimal cardValue;
        private bool isPaymentAmountFocused;
        private bool isRead;
        private string payment;
        private string cardNumber;
        private decimal newCardValue;
        private ICommand bookSingleReceiptCommand;
        private ICommand readCardCommand;
        private bool _isReadCardEnabled = true;
        private Visibility _isReadCardVisible = Visibility.Visible;
        private bool isCardPresent;
        private string _text;

        /// <summary>
        /// Wires view and view model both ways: View.ViewModel = this makes this object the view's
        /// DataContext. Every change of IsActive is routed to OnActivated, which adds or removes
        /// the event subscriptions.
        /// </summary>
        public CardBackViewModel(ICardBackView view, IRegionManager regionManager, ILoggerFacade loggerFacade, IHeaderViewModel headerViewModel, IController appController, IAuthenticationService authenticationService, ICardDataService cardService, ISettingRepository settingRepository)
        {
            parentRegionManager = regionManager;
            logger = loggerFacade;
            this.headerViewModel = headerViewModel;
            this.appController = appController;
            terminalService = this.appController.TerminalService;
            this.authenticationService = authenticationService;
            this.cardService = cardService;
            this.settingRepository = settingRepository;

            this.headerViewModel.Message = CardBackModule.Strings.SR.Bitte_Karte;

            View = view;
            View.ViewModel = this;
            logger?.Log("Starte CashBackView", Category.Info, Priority.None);

            IsActiveChanged += (s, o) =>
                OnActivated();
        }

        public string Text { get => _text; set => SetProperty(ref _text, value); }
        public Visibility IsReadCardVisible { get => _isReadCardVisible; set => SetProperty(ref _isReadCardVisible, value); }

        public ICommand BookSingleReceiptCommand => bookSingleReceiptCommand ?? (bookSingleReceiptCommand = new DelegateCommand(ExecuteBookSingleReceiptCommand));

        public ICommand ReadCardCommand => readCardCommand ?? (readCardCommand = new DelegateCommand(ExecuteReadCardCommand));

        public bool IsReadCardEnabled { get => _isReadCardEnabled; set => SetProperty(ref _isReadCardEnabled, value); }

        /// <summary>
        /// Set without SetProperty, so unlike the other properties it raises no change
        /// notification.
        /// </summary>
        public bool IsCardPresent { get => isCardPresent; set => isCardPresent = value; }

        public decimal NewCardValue { get => newCardValue; set => SetProperty(ref newCardValue, value); }
        public string CardNumber { get => cardNumber; set => SetProperty(ref cardNumber, value); }
        public string Payment { get => payment; set => SetProperty(ref payment, value); }
        public bool IsRead { get => isRead; set => SetProperty(ref isRead, value); }
        public bool IsPaymentAmountFocused { get => isPaymentAmountFocused; set => SetProperty(ref isPaymentAmountFocused, value); }
        public decimal CardValue { get => cardValue; set => SetProperty(ref cardValue, value); }
        public string Cardholders { get => cardholders; set => SetProperty(ref cardholders, value); }
        public string ColorBooking { get => _colorBooking; set => SetProperty(ref _colorBooking, value); }
        public string ColorNewCardValue { get => _colorNewCardValue; set => SetProperty(ref _colorNewCardValue, value); }

        /// <summary>
        /// Reads the card's data through the terminal service in one call. The out call assigns
        /// cardNumber, gueltigkeit and cent, so the initial values set here are replaced;
        /// cardNumber is the class field, which the rest of the read flow and BackExecute use.
        /// </summary>
        private string GetCardData(out string gueltigkeit, out int cent)
        {
            string funktion = "31";
            cardNumber = string.Empty;
            bool error = false;
            gueltigkeit = $"{31:00} {12:00} {99:00}";
            cent = 0;
            terminalService.GetCardData(out cardNumber, out funktion, out error, out gueltigkeit, out cent);
            return funktion;
        }

        /// <summary>
        /// Main card-return flow behind ReadCardCommand. Being async void, it cannot hand
        /// exceptions back to a caller, so the final catch resets the form on any failure. The read
        /// button is hidden first and every exit path shows it again.
        /// </summary>
        private async void ExecuteReadCardCommand()
        {
            try
            {
                IsReadCardVisible = Visibility.Collapsed;
                var retLicense = GetCardLicenseData();
                // On true, TestIfInvalidCard has already set the header message and restored the
                // read button.
                if (TestIfInvalidCard(retLicense))
                {
                    return;
                }

                int cent = 0;
                // Only K cards go through the balance read, customer lookup, booking and receipt;
                // other accepted prefixes take the else branch.
                if (retLicense.StartsWith("K"))
                {
                    string gultigkeit = string.Empty;
                    try
                    {
                        // A failure here is swallowed: cent stays 0, Text is not set and the flow
                        // carries on with a balance of 0.00.
                        GetCardData(out gultigkeit, out cent);

                        Text = CardBackModule.Strings.SR.Mitglied;
                    }
                    catch
                    {
                    }

                    var customer = await cardService.Customers.GetCustomerByCard(cardNumber, false);
                    Cardholders = customer.Name;
                    CardNumber = cardNumber;
                    RaisePropertyChanged(nameof(CardNumber));

                    // A negative cent value is treated as a defective card: the form is cleared
                    // and nothing is written or booked.
                    if (cent < 0)
                    {
                        headerViewModel.Message = CardBackModule.Strings.SR.Karte_ist_defekt__Bitte_Karte_ziehen;
                        CardValue = 0.00M;
                        Payment = string.Empty;
                        headerViewModel.IsBusy = false;
                        IsReadCardEnabled = true;
                        IsReadCardVisible = Visibility.Visible;
                        return;
                    }

                    // cent is the balance in cents, for example 1250 becomes 12.50.
                    CardValue = Convert.ToDecimal(cent) / 100;

                    bool blackList = false;
                    // SingleOrDefault throws if the customer has two cards with this number, which
                    // ends in the outer catch. The card found here is the one unlinked after
                    // booking.
                    var card = customer?.Cards.SingleOrDefault(t => t.CardNumber == cardNumber);
                    if (card?.BlacklistEntry != null)
                    {
                        blackList = true;
                    }

                    // Formatted here and parsed back below with the current culture, so 12.5
                    // becomes "12.50" (or "12,50") and decimal.Parse returns 12.50.
                    Payment = $"{CardValue:0.00}";

                    var result = MessageBox.Show($"{CardBackModule.Strings.SR.Erkennbarer_Wert_auf_der_Karte} {cardValue:C}.\n\n{CardBackModule.Strings.SR.Wollen_Sie_den_Vorgang_fortsetzen}?", "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // Answering No clears the form without touching the card.
                    if (result == MessageBoxResult.No)
                    {
                        headerViewModel.IsBusy = false;
                        headerViewModel.Message = string.Empty;
                        IsReadCardVisible = Visibility.Visible;
                        IsReadCardEnabled = true;
                        headerViewModel.IsBusy = false;
                        headerViewModel.Message = string.Empty;
                        IsReadCardVisible = Visibility.Visible;
                        IsReadCardEnabled = true;

                        Text = string.Empty;
                        Cardholders = string.Empty;
                        CardNumber = string.Empty;
                        CardValue = 0.00M;
                        IsRead = true;
                        IsPaymentAmountFocused = false;
                        IsPaymentAmountFocused = true;
                        Payment = string.Empty;
                        return;
                    }

                    // The return is booked as a negative amount: a Payment of "12.50" gives
                    // PaymentValue and BookingValue of -12.50.
                    var data = new Data
                    {
                        PaymentValue = -decimal.Parse(Payment),
                        BookingDate = DateTime.Now,
                    };
                    data.BookingValue = data.PaymentValue ?? 0.00M;
                    data.Customer = customer;
                    data.Invoice = true;
                    // int.Parse throws on an empty or non-numeric card number, which ends in the
                    // outer catch before anything is written.
                    data.CardNumber = int.Parse(CardNumber);
                    data.CostType = "B";
                    // A customer whose Name equals SR.UNBEKANNT gets empty name fields on the
                    // booking.
                    data.LastName = customer.Name == CardBackModule.Strings.SR.UNBEKANNT ? string.Empty : customer.LastName;
                    data.FirstName = customer.Name == CardBackModule.Strings.SR.UNBEKANNT ? string.Empty : customer.FirstName;
                    data.InvoiceNumber = 0;
                    data.DataType = "Q";
                    data.CardIdentifier = "31";
                    data.BookingValue = -decimal.Parse(Payment);
                    data.NewCardValue = 0.00M;
                    data.User = authenticationService.CurrentUser;
                    // Order: clear the card, store the booking, write the receipt, then unlink the
                    // card. A failed card write stops here, so nothing is booked for a card that keeps
                    // its balance. The receipt reads the booked values from data.
                    BackExecute();
                    cardService.Daten.Insert(data);

                    CreateBeleg(data);

                    // The card is removed from the customer's card list and the customer is saved,
                    // so the card no longer maps to this customer.
                    if (customer?.Cards != null)
                    {
                        if (card != null)
                        {
                            customer.Cards.Remove(card);
                            cardService.Customers.Update(customer);
                        }

                    }

                    // ActionVisible stays true until ResetGui clears it, which happens after an
                    // ActionEvent answer reaches ReactionToQuestionReceipt.
                    headerViewModel.ActionVisible = true;
                    headerViewModel.IsBusy = false;
                    headerViewModel.Message = CardBackModule.Strings.SR.Rckgabe_abgeschlossen__Beleg_drucken;
                    IsReadCardEnabled = true;
                    IsReadCardVisible = Visibility.Visible;

                }
                else
                {
                    // Other accepted prefixes are only written back after confirmation, with no
                    // booking or receipt. BackExecute sends the cardNumber field, which this
                    // branch does not read from the card, so it holds what the last read or reset
                    // left there.
                    if (MessageBoxResult.Yes == MessageBox.Show(CardBackModule.Strings.SR.Wollen_Sie_wirklich_diese_Karte_zurckgeben, "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        BackExecute();
                    }
                    headerViewModel.IsBusy = false;
                    headerViewModel.Message = string.Empty;
                    IsReadCardVisible = Visibility.Visible;
                    IsReadCardEnabled = true;
                    headerViewModel.IsBusy = false;
                    headerViewModel.Message = string.Empty;
                    IsReadCardVisible = Visibility.Visible;
                    IsReadCardEnabled = true;

                    Text = string.Empty;
                    Cardholders = string.Empty;
                    CardNumber = string.Empty;
                    CardValue = 0.00M;
                    MessageBox.Show(CardBackModule.Strings.SR.Rckgabe_abgeschlossen, "",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                    IsRead = true;
                    IsPaymentAmountFocused = false;
                    IsPaymentAmountFocused = true;
                }
            }
            catch
            {
                // Any exception in the flow lands here, including ones from the terminal write,
                // the database and the receipt, and the form is reset.
                headerViewModel.IsBusy = false;
                headerViewModel.Message = string.Empty;
                IsReadCardVisible = Visibility.Visible;
                IsReadCardEnabled = true;
                headerViewModel.IsBusy = false;
                headerViewModel.Message = string.Empty;
                IsReadCardVisible = Visibility.Visible;
                IsReadCardEnabled = true;

                Text = string.Empty;
                Cardholders = string.Empty;
                CardNumber = string.Empty;
                CardValue = 0.00M;
                IsRead = true;
                IsPaymentAmountFocused = false;
                IsPaymentAmountFocused = true;
                // ResetGui also clears ActionVisible, which the lines above do not.
                ResetGui();
            }
        }

        /// <summary>
        /// Stores a receipt record with the next sequential number, fills the PDF template's form
        /// fields from data, saves the flattened PDF under My Documents and uploads a copy to the
        /// database file storage. Amounts on the record are in cents: a BookingValue of -12.50
        /// gives Wert and Bar of -1250.
        /// </summary>
        private void CreateBeleg(Data data)
        {
            var beleg = new BelegeExtended
            {
                Beleg = "00001",
                Nummer = 0,
                Wert = Convert.ToInt32(data.BookingValue * 100.00M),
                Bar = Convert.ToInt32(data.BookingValue * 100.00M),
                Ueberweisung = null,
                Zutritt = false,
                Datum = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}"
            };
            // The async sequence call runs on the thread pool and is waited for synchronously, so
            // the calling thread blocks until the number arrives; Beleg then takes that number in
            // place of the initial "00001".
            beleg.Nummer = (long)Task.Run(() => beleg.NextSequentialNumberAsync()).Result;
            beleg.Beleg = beleg.Nummer.ToString();
            cardService.BelegeExtended.Insert(beleg);

            // Same folder that ExecuteBookSingleReceiptCommand scans for the newest file.
            var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)}\\{CardBackModule.Strings.SR.Belege}\\";
            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }

            string template = AppDomain.CurrentDomain.BaseDirectory + "\\Templates\\Buchungsbeleg.pdf";
            string file = $"{path}{data.CardNumber}-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
            string fileName = $"{data.CardNumber}-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";

            // The template is read and the filled copy is written to file, leaving the template
            // unchanged.
            var pdfDoc = new PdfDocument(new PdfReader(template), new PdfWriter(file));

            // Passing true creates an AcroForm if the template has none; GetField returns null for
            // a field name the template lacks, so the SetValue calls below would then throw.
            PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, true);
            // Appearances are generated so the values set below become visible when FlattenFields
            // turns the fields into static page content.
            form.SetGenerateAppearance(true);

            form.GetField("txtPartnerID").SetValue(appController.LicenseKey);
            try
            {
                // Any failure reading the Address setting is ignored and txtPartner keeps the
                // template's value.
                form.GetField("txtPartner").SetValue(Task.Run(() => settingRepository.GetKey<Address>("Address")).Result.Company1);
            }
            catch
            {

            }
            form.GetField("txtKostenart").SetValue(string.Empty);
            // Padded to five digits. For example, number 42 prints as "00042".
            form.GetField("txtBeleg").SetValue(beleg.Nummer.ToString().PadLeft(5,'0'));
            form.GetField("txtCardNumber").SetValue(data.CardNumber.ToString());
            form.GetField("txtDatum").SetValue($"{DateTime.Now:dd.MM.yyyy HH:mm}");
            // Before, change and after values: a PaymentValue of -12.50 prints as 12.50 €, -12.50
            // € and 0.00 €.
            form.GetField("txtValueBefore").SetValue($"{-data.PaymentValue:0.00 €}");
            form.GetField("txtValue").SetValue($"{data.PaymentValue:0.00 €}");
            form.GetField("txtValueAfter").SetValue($"{0.00M:0.00 €}");
            form.GetField("txtName1").SetValue(data.Namen);
            form.GetField("txtName2").SetValue(string.Empty);
            form.GetField("txtStreet").SetValue(string.Empty);
            form.GetField("txtCity").SetValue(string.Empty);
            form.GetField("txtBar").SetValue("X");

            form.FlattenFields();

            // Closing the document writes the output file, which must happen before the upload
            // reads it.
            pdfDoc.Close();

            var storage = cardService.Database.FileStorage;
            // The stored id groups receipts by the current year under $/cardreturn/, and the local
            // file stays in place.
            storage.Upload($"$/cardreturn/{DateTime.Today.Year}/{fileName}", file);
        }

        /// <summary>
        /// Writes to the card through the terminal. A failed write throws to the calling flow,
        /// which then books nothing and reports no completed return.
        /// </summary>
        private void BackExecute()
        {
            terminalService.WriteKundenkarte(appController.CountryCode, appController.LicenseKey, cardNumber);
        }

        /// <summary>
        /// Reads block 1 of the card, left-pads it with '0' to 16 characters and passes it through
        /// StringHelper.ReverseString; for example "12345" is padded to "0000000000012345". A
        /// longer block keeps its length.
        /// </summary>
        private string GetCardLicenseData()
        {
            var ret = terminalService.ReadBlock(1).PadLeft(16, '0');
            var res = Contracts.Helpers.StringHelper.ReverseString(ret);
            return res;
        }

        /// <summary>
        /// Opens the most recently created file in the receipts folder with its default shell
        /// handler. GetFiles throws if the folder does not exist yet; CreateBeleg creates it on the
        /// first receipt. An empty folder does nothing.
        /// </summary>
        private void ExecuteBookSingleReceiptCommand()
        {
            string documentPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)}\\{CardBackModule.Strings.SR.Belege}";
            DirectoryInfo directory = new DirectoryInfo(documentPath);
            FileInfo file = directory.GetFiles().OrderByDescending(t => t.CreationTime).FirstOrDefault();
            if (file != null)
            {
                ProcessStartInfo startInfo = new()
                {
                    FileName = file.FullName,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Returns true when the card must be rejected, after setting the header message and
        /// restoring the read button; returns false for accepted cards with no UI change.
        /// </summary>
        private bool TestIfInvalidCard(string ccAcceptance)
        {
            if (ccAcceptance.StartsWith("K"))
            {
                // Characters 4 to 7 must match the country code and 8 to 15 the license key. The
                // value from GetCardLicenseData is at least 16 characters long, so both Substring
                // calls stay in range.
                if (appController.CountryCode != ccAcceptance.Substring(4, 4))
                {
                    headerViewModel.Message = CardBackModule.Strings.SR.Unbekannte_Karte_Code0001;
                    headerViewModel.IsBusy = false;
                    IsReadCardEnabled = true;
                    IsReadCardVisible = Visibility.Visible;
                    return true;
                }
                else if (appController.LicenseKey != ccAcceptance.Substring(8, 8))
                {
                    headerViewModel.Message = CardBackModule.Strings.SR.Unbekannte_Karte_Code0002;
                    headerViewModel.IsBusy = false;
                    IsReadCardEnabled = true;
                    IsReadCardVisible = Visibility.Visible;
                    return true;
                }
            }
            else
            {
                // Cards not starting with K are accepted only with one of these prefixes; any
                // other start is rejected.
                if (ccAcceptance.StartsWith("IT") || ccAcceptance.StartsWith("IP") || ccAcceptance.StartsWith("UD") ||
                            ccAcceptance.StartsWith("B") || ccAcceptance.StartsWith("OZ"))
                {
                    return false;
                }
                else
                {
                    headerViewModel.Message = CardBackModule.Strings.SR.Ungltige_Karte;
                    headerViewModel.IsBusy = false;
                    IsReadCardEnabled = true;
                    IsReadCardVisible = Visibility.Visible;
                    return true;
                }
            }
            // Reached only by K cards whose country code and license key both match.
            return false;
        }

        /// <summary>
        /// Runs on every IsActive change. Becoming active makes this the controller's active view
        /// model, subscribes to ActionEvent and the card attach and eject events, and announces
        /// itself through CardBackActiveEvent; becoming inactive unsubscribes.
        /// </summary>
        private void OnActivated()
        {
            if (IsActive)
            {
                appController.ActiveViewModel = this;
                Aggregator.GetEvent<ActionEvent>().Subscribe(ReactionToQuestionReceipt);
                Aggregator.GetEvent<CardBackActiveEvent>().Publish();
                Aggregator.GetEvent<CardAttachedEvent>().Subscribe(CardIsertedAction());
                Aggregator.GetEvent<CardEjectedEvent>().Subscribe(CardRemovedAction());
            }
            else
            {
                Aggregator.GetEvent<ActionEvent>().Unsubscribe(ReactionToQuestionReceipt);
                Aggregator.GetEvent<CardAttachedEvent>().Unsubscribe(CardIsertedAction());
                Aggregator.GetEvent<CardEjectedEvent>().Unsubscribe(CardRemovedAction());
            }
        }

        /// <summary>
        /// Handles the answer to the header action: true opens the newest receipt via
        /// BookSingleReceiptCommand with the header busy meanwhile; either answer ends in ResetGui.
        /// </summary>
        private async void ReactionToQuestionReceipt(bool reaction)
        {
            if (reaction)
            {
                // SetMessageAsync contains no await, so it completes synchronously and the
                // following lines still run on the calling thread despite ConfigureAwait(false).
                await SetMessageAsync(string.Empty, true).ConfigureAwait(false);
                BookSingleReceiptCommand.Execute(null);
                await SetMessageAsync(string.Empty, false).ConfigureAwait(false);
                ResetGui();
            }
            else
            {
                await SetMessageAsync(string.Empty, false).ConfigureAwait(false);
                ResetGui();
            }
        }

        private async System.Threading.Tasks.Task SetMessageAsync(string message, bool isBusy)
        {
            headerViewModel.Message = message;
            headerViewModel.IsBusy = isBusy;
        }

        private void ResetGui()
        {
            headerViewModel.IsBusy = false;
            headerViewModel.ActionVisible = false;
            IsReadCardVisible = Visibility.Visible;
            IsReadCardEnabled = true;
            Cardholders = string.Empty;
            CardNumber = string.Empty;
            CardValue = 0.00M;
            Text = string.Empty;
            IsRead = true;
            // Setting false before true makes the value change even when it was already true, so a
            // binding reacting to the change sees it again.
            IsPaymentAmountFocused = false;
            IsPaymentAmountFocused = true;
        }

        /// <summary>
        /// On card insertion the read button is enabled only while a user is authenticated;
        /// otherwise nothing changes.
        /// </summary>
        private Action CardIsertedAction()
        {
            return () =>
            {
                if (authenticationService.IsUserAuthenticated())
                {
                    IsReadCardEnabled = true;
                }
            };
        }
        /// <summary>
        /// On card removal the read values, payment and header are cleared and the read button is
        /// shown and enabled again; unlike ResetGui it leaves Text and ActionVisible as they are.
        /// </summary>
        private Action CardRemovedAction()
        {
            return () =>
            {
                headerViewModel.Message = string.Empty;
                Payment = string.Empty;
                NewCardValue = 0.00M;
                CardValue = 0.00M;
                CardNumber = string.Empty;
                Cardholders = string.Empty;
                headerViewModel.IsBusy = false;
                IsReadCardEnabled = true;
                IsReadCardVisible = Visibility.Visible;
            };
        }

        /// <summary>
        /// Setting this adds the shared header view to the scoped Header region and activates it;
        /// the region must exist, or the indexer throws.
        /// </summary>
        public IRegionManager ScopedRegionManager { get => scopedRegionManager;
            set
            {
                SetProperty(ref scopedRegionManager, value);
                IRegion header = scopedRegionManager.Regions["Header"];
                header.Add(headerViewModel.View);
                header.Activate(headerViewModel.View);
                
            }
        }

        public IView View { get; set; }

        public void CardInserted()
        {
        }

        public void CardRemoved()
        {
        }
    }
}
