/*
 * Runs a top-up at the till. CardInserted queues ReadCard on the UI dispatcher, which checks the
 * card header, loads number, purse, validity, holder and bonus, and picks the card type or asks
 * for it. Book refuses bad amounts and re-checks that the same card is still on the reader. It
 * then writes purse, category with validity and door block, stores a Data record and shows the
 * receipt screen. The fields filled by ReadCard are the state that Book and OpenDoors rely on;
 * Clear, run on card removal or a mismatch, empties them so nothing is booked onto another card.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CashModule.Interfaces;
using CashModule.Views;
using CashModule.Views.Interfaces;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.Receipts;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Regions;
using Contracts.Repositories;
using DomainClasses.Models;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;

namespace CashModule.ViewModels;

/// <summary>
/// Tops up a customer card: reads it on insert, books payment and bonus onto it, stores the booking
/// and creates the receipt. Card type index = the card's category; the door block is block 6.
/// </summary>
public class CashViewModel : ExtendedViewModelBase, ICashViewModel
{
    /// <summary>
    /// Block number for the door flags; Book and OpenDoors both write DoorLeserBytes here, which is
    /// D[3] in TerminalService's block table.
    /// </summary>
    private const int DoorBlock = 6;
    private readonly IRegionManager regionManager;
    private readonly IHeaderViewModel headerViewModel;
    private readonly IController appController;
    private readonly ICardDataService cardService;
    private readonly ISettingRepository settingRepository;
    private readonly IAuthenticationService authenticationService;
    private readonly IContainerProvider containerProvider;
    private IRegionManager scopedRegionManager;
    private Customer customer;
    private string cardNumber, cardholder, payment, bonusAmount, bookingText;
    private decimal cardValue, bonus;
    private DateTime? validity;
    /// <summary>
    /// -1 leaves the card type list unselected until a card is read; Clear restores it.
    /// </summary>
    private int selectedIndexCardType = -1;
    /// <summary>
    /// isReadOnly is set by ReadCard when no card type was chosen; while it is true, Book and
    /// OpenDoors return without touching the card.
    /// </summary>
    private bool isFixedValue, isReadOnly;
    private List<Payment> paymentMethods;
    private Payment selectedPayment;

    public CashViewModel(ICashView view, IRegionManager regionManager, IHeaderViewModel headerViewModel, IController appController, ICardDataService cardService,
        ISettingRepository settingRepository, IAuthenticationService authenticationService, IContainerProvider containerProvider)
    {
        this.regionManager = regionManager;
        this.headerViewModel = headerViewModel;
        this.appController = appController;
        this.cardService = cardService;
        this.settingRepository = settingRepository;
        this.authenticationService = authenticationService;
        this.containerProvider = containerProvider;
        Title = "Kasse";
        BookCommand = new DelegateCommand(Book);
        DoorCommand = new DelegateCommand(OpenDoors);
        View = view;
        View.ViewModel = this;
        IsActiveChanged += (s, e) => OnActivated();
    }

    public IView View { get; set; }
    public ICommand BookCommand { get; }
    public ICommand DoorCommand { get; }
    public string[] CardTypes { get; } = ["Gast", "Mitglied", "Pro"];
    /// <summary>
    /// Sixteen door bytes written as one block. With the default all-255 content, Contains((byte)i)
    /// in Book is false for every door 1 to 16, so the stored record has no door set.
    /// </summary>
    public byte[] DoorLeserBytes { get; set; } = [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255];
    public string CardNumber { get => cardNumber; set => SetProperty(ref cardNumber, value); }
    public string Cardholder { get => cardholder; set => SetProperty(ref cardholder, value); }
    public decimal CardValue { get => cardValue; set => SetProperty(ref cardValue, value); }
    public decimal Bonus { get => bonus; set => SetProperty(ref bonus, value); }
    public DateTime? Validity { get => validity; set => SetProperty(ref validity, value); }
    /// <summary>
    /// When Validity is null the lifted comparison is false, so no message shows.
    /// </summary>
    public string ValidityMessage => Validity < DateTime.Today ? "Karte abgelaufen" : string.Empty;
    public int SelectedIndexCardType { get => selectedIndexCardType; set => SetProperty(ref selectedIndexCardType, value); }
    public bool IsFixedValue { get => isFixedValue; set => SetProperty(ref isFixedValue, value); }
    public string BonusAmount { get => bonusAmount; set => SetProperty(ref bonusAmount, value); }
    public string Payment { get => payment; set => SetProperty(ref payment, value); }
    public List<Payment> PaymentMethods { get => paymentMethods; set => SetProperty(ref paymentMethods, value); }
    public Payment SelectedPayment { get => selectedPayment; set => SetProperty(ref selectedPayment, value); }
    public string BookingText { get => bookingText; set => SetProperty(ref bookingText, value); }

    /// <summary>Payment plus bonus, added to the card value, or replacing it for a fixed-value booking.</summary>
    public decimal NewCardValue => (IsFixedValue ? 0 : CardValue) + Amount(Payment) + Amount(BonusAmount);

    /// <summary>
    /// Empty or unparsable text counts as 0, parsed with the current culture; RefusalReason decides
    /// separately whether such text may be booked.
    /// </summary>
    private static decimal Amount(string text) => decimal.TryParse(text, out var value) ? value : 0;

    /// <summary>Why the amounts are not booked: a payment or a filled-in bonus that is not a number, or a negative payment the till does not allow.</summary>
    private async Task<string> RefusalReason()
    {
        // Payment must parse even when empty, but an empty bonus is allowed: Payment "20" with
        // BonusAmount "" passes, while BonusAmount "x" is refused.
        if (!decimal.TryParse(Payment, out var paid) || !string.IsNullOrWhiteSpace(BonusAmount) && !decimal.TryParse(BonusAmount, out _)) return "Betrag ist keine Zahl";
        // A negative payment is allowed only when the NegativeBookingAllowed setting is 1, with 0
        // as the default; null means no refusal.
        return paid < 0 && await settingRepository.GetKey<int>("NegativeBookingAllowed", 0) != 1 ? "Negative Buchung nicht erlaubt" : null;
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs args)
    {
        base.OnPropertyChanged(args);
        // NewCardValue and ValidityMessage are computed, so their change notifications are raised
        // here whenever one of their inputs changes; without this the bound totals would go stale.
        if (args.PropertyName is nameof(CardValue) or nameof(Payment) or nameof(BonusAmount) or nameof(IsFixedValue))
            base.OnPropertyChanged(new(nameof(NewCardValue)));
        if (args.PropertyName == nameof(Validity)) base.OnPropertyChanged(new(nameof(ValidityMessage)));
    }

    public IRegionManager ScopedRegionManager
    {
        get => scopedRegionManager;
        set
        {
            SetProperty(ref scopedRegionManager, value);
            // Each new scoped region manager gets the shared header view added and activated in
            // its Header region; a null value throws here after the field is already set.
            IRegion header = scopedRegionManager.Regions["Header"];
            header.Add(headerViewModel.View);
            header.Activate(headerViewModel.View);
        }
    }

    public void CardInserted()
    {
        // Reads only while this screen is active; the dispatcher runs ReadCard on the UI thread,
        // where the bound properties are set.
        if (IsActive) Application.Current.Dispatcher.InvokeAsync(ReadCard);
    }

    /// <summary>
    /// Removal clears even when the screen is inactive, so card data does not outlive the card.
    /// </summary>
    public void CardRemoved() => Application.Current.Dispatcher.InvokeAsync(Clear);

    private async void ReadCard()
    {
        try
        {
            var terminal = appController.TerminalService;
            // Only the program's own customer cards: block 1 must carry this licence key and country code.
            if (!terminal.IsKundenkarte(appController.LicenseKey, appController.CountryCode))
            {
                headerViewModel.Message = "Unbekannte Karte";
                return;
            }
            // error is true when the purse's stored complement does not match, and then no card
            // data is taken over.
            terminal.GetCardData(out var number, out var category, out var error, out var gueltigkeit, out var cent);
            if (error)
            {
                headerViewModel.Message = "Karte ist defekt";
                return;
            }
            CardNumber = number;
            // The purse holds cents: 1250 becomes 12.50.
            CardValue = cent / 100m;
            // "dd MM yy", years 20yy
            Validity = new DateTime(2000 + int.Parse(gueltigkeit[6..]), int.Parse(gueltigkeit[3..5]), int.Parse(gueltigkeit[..2]));
            // customer is kept for Book's record; if the lookup returns null, reading Name throws
            // and the catch shows its message.
            customer = await cardService.Customers.GetCustomerByCard(number);
            Cardholder = customer.Name;
            Bonus = await cardService.Daten.GetCurrentBonus(number) ?? 0;
            // A card without a known type (a new card has category 31) asks for the customer type.
            var type = int.TryParse(category, out var c) && c < CardTypes.Length ? c : AskCustomerType();
            // A negative type comes only from AskCustomerType's no-booking answer; the list then
            // shows index 0 while bookings stay blocked.
            isReadOnly = type < 0;
            SelectedIndexCardType = Math.Max(type, 0);
            headerViewModel.Message = isReadOnly ? "Nur anzeigen" : string.Empty;
        }
        catch (Exception e)
        {
            headerViewModel.Message = e.Message;
        }
    }

    /// <summary>FrmAuswahl: 2 Mitglied, 3 Pro give the card type; 4 "Nur anzeigen" or no choice give -1 (no booking).</summary>
    private int AskCustomerType()
    {
        var form = new FrmAuswahl { Owner = appController.MainContext };
        form.ShowDialog();
        // Status 1 maps to index 0, the first entry of CardTypes, just as 2 and 3 map to 1 and 2.
        return form.Status is 0 or 4 ? -1 : form.Status - 1;
    }

    // Writes go only to the card that was read, while it is one of the program's own customer cards.
    private bool IsReadCard()
    {
        var terminal = appController.TerminalService;
        try
        {
            // The number is read again and compared with the one ReadCard loaded, so a card
            // swapped after reading is rejected.
            if (terminal.IsKundenkarte(appController.LicenseKey, appController.CountryCode) && terminal.GetCardData(out var number, out _, out _, out _, out _) && number == CardNumber) return true;
        }
        catch (Exception) { }
        // Clearing drops the old card's data so a later Book cannot use it.
        Clear();
        headerViewModel.Message = "Unbekannte Karte";
        return false;
    }

    private async void Book()
    {
        // No card read, display-only mode or a different card on the reader ends the booking
        // before anything is written.
        if (string.IsNullOrEmpty(CardNumber) || isReadOnly || !IsReadCard()) return;
        try
        {
            if (await RefusalReason() is { } reason)
            {
                headerViewModel.Message = reason;
                return;
            }
            var terminal = appController.TerminalService;
            // Amounts are captured before the inputs are reset below; newValue is the same sum the
            // screen showed.
            decimal paid = Amount(Payment), granted = Amount(BonusAmount), newValue = NewCardValue;
            var validTill = Validity ?? new DateTime(2099, 12, 31);
            // Purse block 4 is written first, in whole cents; the cast truncates, so 12.345
            // becomes 1234.
            terminal.WriteBoerse(4, (int)(newValue * 100));
            // Rewrites category and validity in the number block and keeps the number.
            terminal.WriteCategoryValidity(SelectedIndexCardType, validTill);
            terminal.WriteBlock(DoorBlock, DoorLeserBytes);

            // The record mirrors the booking: BookingValue is payment plus bonus, and
            // CardIdentifier is the type index as two digits (1 gives "01"). CardNumber must parse
            // as an int, or the booking throws after the card writes.
            var data = new Data
            {
                BookingDate = DateTime.Now,
                DataType = "D",
                CostType = SelectedPayment?.ShorthandSymbol,
                CardNumber = int.Parse(CardNumber),
                CardIdentifier = SelectedIndexCardType.ToString("00"),
                Customer = customer,
                FirstName = customer?.FirstName,
                LastName = customer?.LastName,
                OldValue = CardValue,
                PaymentValue = paid,
                BookingValue = paid + granted,
                NewCardValue = newValue,
                OldBonus = Bonus,
                BonusAmount = granted,
                CurrentBonus = Bonus + granted,
                BelegNummer = (await cardService.Daten.CreateReceiptNumber()).Number,
                ValidTill = validTill,
                User = authenticationService.CurrentUser,
                CashNumber = appController.Kasse
            };
            // Door1 to Door16 are set by reflection, true when that door number is in
            // DoorLeserBytes; a missing property makes GetProperty return null and SetValue throw.
            for (var i = 1; i <= 16; i++) typeof(Data).GetProperty($"Door{i}").SetValue(data, DoorLeserBytes.Contains((byte)i));
            cardService.Daten.Insert(data);
            // A new receipt per booking: one Receipt keeps adding pages to its one document. Its
            // failure is shown once the screen shows the booking.
            var receipt = containerProvider.Resolve<IReceipt>().Create(data, new BelegeExtended { Wert = (long)(paid * 100), Datum = $"{data.BookingDate:yyyy-MM-dd HH:mm:ss}", Bonus = granted, OldBonus = Bonus, CurrentBonus = Bonus + granted }, granted != 0);

            // The screen now shows the written values: the new value becomes the old value for a
            // next booking, and the inputs are emptied.
            CardValue = newValue;
            Bonus += granted;
            Payment = BonusAmount = string.Empty;
            BookingText = $"Gebucht: {data.BookingValue:0.00} €";
            ShowReceipt(data);
            await receipt;
        }
        catch (Exception e)
        {
            headerViewModel.Message = e.Message;
        }
    }

    private void ShowReceipt(Data d)
    {
        // The text is built from the stored record, so the receipt screen shows what was booked,
        // not the current inputs.
        var receiptViewModel = containerProvider.Resolve<IShowReceiptViewModel>();
        receiptViewModel.Text = $"Beleg-Nr.: {d.BelegNummer}\nKarten-Nr.: {d.CardNumber:00000000}\nAnfangsguthaben: {d.OldValue:0.00 €}\nAufbuchung: {d.BookingValue:0.00 €}\n" +
                                $"Zahlbetrag: {d.PaymentValue:0.00 €} {SelectedPayment?.DisplayName}\nEndguthaben: {d.NewCardValue:0.00 €}";
        var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
        // The cash view is only deactivated, not removed, so Back on the receipt screen can
        // reactivate it with its state.
        region.Deactivate(View);
        region.Add(receiptViewModel.View);
        region.Activate(receiptViewModel.View);
    }

    private void OpenDoors()
    {
        // Same guard as Book: nothing is written unless the read card is still present and
        // bookable.
        if (string.IsNullOrEmpty(CardNumber) || isReadOnly || !IsReadCard()) return;
        // The window gets the same array instance, which is how its OK changes DoorLeserBytes
        // before the block write.
        var window = new TuerleserWindow(settingRepository, SelectedIndexCardType) { BlockBytes = DoorLeserBytes, Owner = appController.MainContext };
        window.Set();
        // OK writes the ticked doors into DoorLeserBytes itself.
        if (window.ShowDialog() == true) appController.TerminalService.WriteBlock(DoorBlock, DoorLeserBytes);
    }

    private void Clear()
    {
        // Resets every field ReadCard and Book fill, so IsReadCard and the CardNumber checks see
        // no card.
        CardNumber = Cardholder = Payment = BonusAmount = BookingText = string.Empty;
        CardValue = Bonus = 0;
        Validity = null;
        customer = null;
        isReadOnly = false;
        SelectedIndexCardType = -1;
        // Door bytes go back to the default, so the next card starts with no door flags in its
        // record.
        DoorLeserBytes = [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255];
        headerViewModel.Message = string.Empty;
    }

    private async void OnActivated()
    {
        // IsActiveChanged also fires on deactivation; only activation continues.
        if (!IsActive) return;
        // Registers this screen with the controller and publishes CashActiveEvent before loading
        // payments and settings.
        appController.ActiveViewModel = this;
        Aggregator.GetEvent<CashActiveEvent>().Publish();
        // Payment methods and the FixBooking setting are reloaded on each activation, and the
        // first method is preselected.
        PaymentMethods = await cardService.GetPaymentMethods();
        SelectedPayment = PaymentMethods.FirstOrDefault();
        IsFixedValue = await settingRepository.GetKey<int>("FixBooking", 0) == 1;
    }
}
