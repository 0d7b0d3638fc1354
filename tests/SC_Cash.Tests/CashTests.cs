/*
 * Drives the cash screen's view model against a virtual card terminal and the database. One
 * booking writes the purse and the door block to the card and stores a row and a receipt. The
 * refusal checks cover bad amounts and negative payments, switched on and off by the
 * NegativeBookingAllowed setting. The new card value is computed with and without a fixed value.
 * The constructor gives every test the same card, so the view model's card fields and the card's
 * contents agree before each test.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using CashModule.Interfaces;
using CashModule.ViewModels;
using CashModule.Views.Interfaces;
using ConnectionCenter;
using Contracts.Contents;
using Contracts.ContentServices.Receipts;
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.Services;
using DataLayer;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using MongoDB.Driver;
using MongoDB.Entities;
using PCSC;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation.Regions;
using Xunit;

namespace SC_Cash.Tests;

// The cash screen on the virtual reader and the database stand-in. Its header needs WPF (IHeaderViewModel.Padding), so the
// screen is made without one: the booking runs through Book, the refusals through the check Book asks first.
[Collection("Database")]
public class CashTests
{
    /// <summary>
    /// Only carries a view model, so the screen can be built without WPF.
    /// </summary>
    class View : ICashView { public IViewModelFirst ViewModel { get; set; } }
    /// <summary>
    /// Acts as both the receipt creator and the receipt view model. Create only records the
    /// booking, so a test can match its BelegNummer with the stored row.
    /// </summary>
    class Receipts : IReceipt, IShowReceiptViewModel
    {
        public List<Data> Created = [];
        public Task Create(Data data, BelegeExtended belegeExtended, bool extended = false) { Created.Add(data); return Task.CompletedTask; }
        public string Text { get; set; }
        public IView View { get; set; }
    }
    // The main window's content region, which shows the receipt after a booking
    class MainContent : IRegionManager, IRegionCollection, IRegion
    {
        public IRegionCollection Regions => this;
        /// <summary>
        /// Every region name resolves to this same object, and every region operation on it does
        /// nothing.
        /// </summary>
        public IRegion this[string regionName] => this;
        public bool ContainsRegionWithName(string regionName) => true;
        public string Name => "MainContent";
        public IEnumerable<object> Views => [];
        public IEnumerable<object> ActiveViews => [];
        public IRegionManager Add(object view) => this;
        public IRegionManager Add(object view, string viewName, bool createRegionManagerScope) => this;
        public void Activate(object view) { }
        public void Deactivate(object view) { }
        public void Remove(object view) { }
        public void RemoveAll() { }
    }

    /// <summary>
    /// This register number goes into the configuration and is also the CashNumber of the setting
    /// written below, so that setting applies to this register.
    /// </summary>
    const int Kasse = 13;
    readonly Receipts receipts = new();
    readonly TerminalService terminal = new(new ContextFactory(), new EventAggregator());
    readonly ICardDataService cardService;
    readonly CashViewModel vm;

    public CashTests()
    {
        // The licence key and country code match the values written to the card below.
        var controller = new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = $"{Kasse}", ["CountryCode"] = "0049" }).Build()) { LicenseKey = "12345678", TerminalService = terminal };
        var c = new UnityContainerExtension();
        c.RegisterInstance<IController>(controller).RegisterInstance<IReceipt>(receipts).RegisterInstance<IShowReceiptViewModel>(receipts);
        new DataLayerModule().RegisterTypes(c);
        cardService = c.Resolve<ICardDataService>();
        // The user with ID 7 is the one the booking is expected to record in row.User.ID.
        var authentication = new AuthenticationService.Services.AuthenticationService(new EventAggregator(), new MainContent(), c, new DebugLogger()) { CurrentUser = new() { ID = "7" } };
        vm = new CashViewModel(new View(), new MainContent(), null, controller, cardService, c.Resolve<ISettingRepository>(), authentication, c);
        // A customer card as issued for this licence, with 34.84 € on it, read as a member's card
        TerminalServiceTests.BlankCard(terminal);
        terminal.WriteKundenkarte("0049", "12345678", "7600001");
        TerminalServiceTests.IssuedCustomerCard(terminal);
        terminal.WriteBoerse(4, 3484);
        (vm.CardNumber, vm.CardValue, vm.Validity, vm.SelectedIndexCardType) = ("07600001", 34.84m, new DateTime(2099, 12, 31), 1);
    }

    /// <summary>
    /// Upserts this register's NegativeBookingAllowed setting, replacing any earlier value. 1 lets
    /// negative payments through and 0 refuses them, as the tests below expect.
    /// </summary>
    Task NegativeBookingAllowed(int value) => DB.Collection<Setting>().ReplaceOneAsync(t => t.Key == "NegativeBookingAllowed" && t.CashNumber == Kasse,
        new Setting { Key = "NegativeBookingAllowed", Value = value, CashNumber = Kasse }, new ReplaceOptions { IsUpsert = true });

    /// <summary>
    /// Calls the private RefusalReason by reflection. A null result means the booking would be
    /// accepted; any other result is the reason for refusing it.
    /// </summary>
    Task<string> RefusalReason() => (Task<string>)typeof(CashViewModel).GetMethod("RefusalReason", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

    [Fact]
    public async Task BookingWritesThePurseAndTheDoorsToTheCardAndStoresThem()
    {
        await NegativeBookingAllowed(1);
        // Sixteen bytes for the door block. Card block 6 is expected to hold them afterwards, and
        // the row is expected to have Door1 to Door6 true and Door7 false.
        vm.DoorLeserBytes = [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 6, 5, 4, 3, 2, 1];
        vm.Payment = (-5m).ToString();
        vm.BookCommand.Execute(null);
        List<Data> Rows() => cardService.Daten.FindByCondition(t => t.CardNumber == 7600001).ToList();
        // The booking finishes asynchronously, so the test polls up to 100 times every 20 ms
        // (about 2 s). It waits for a stored row and for a card value of 34.84 − 5 = 29.84.
        for (var i = 0; i < 100 && (Rows().Count == 0 || vm.CardValue != 29.84m); i++) await Task.Delay(20);

        terminal.GetCardData(out _, out var category, out var error, out _, out var cent);
        // After the booking the card is expected to read category 01, no error and 2984 cents.
        Assert.Equal(("01", false, 2984), (category, error, cent));
        Assert.Equal(vm.DoorLeserBytes, terminal.ReadBlockBytes(6));
        var row = Assert.Single(Rows());
        Assert.Equal((-5m, 29.84m, "7"), (row.PaymentValue, row.NewCardValue, row.User.ID));
        // Reads Door1 to Door7 of the row by reflection.
        Assert.Equal(new[] { true, true, true, true, true, true, false }, Enumerable.Range(1, 7).Select(d => (bool)typeof(Data).GetProperty($"Door{d}").GetValue(row)));
        Assert.Equal(row.BelegNummer, Assert.Single(receipts.Created).BelegNummer);
        Assert.Equal(29.84m, vm.CardValue);
    }

    [Fact]
    public async Task AmountsThatAreNoNumberAndNegativePaymentsNotAllowedAreRefused()
    {
        await NegativeBookingAllowed(0);
        // An empty payment, a word as payment, a word as bonus, and -50 while negative bookings
        // are off should each give a reason.
        foreach (var (payment, bonus) in new[] { ("", null), ("zwanzig", null), ("20", "zwei"), ((-50).ToString(), null) })
        {
            (vm.Payment, vm.BonusAmount) = (payment, bonus);
            Assert.NotNull(await RefusalReason());
        }
        (vm.Payment, vm.BonusAmount) = ("20", " ");
        Assert.Null(await RefusalReason());
        await NegativeBookingAllowed(1);
        vm.Payment = (-50).ToString();
        Assert.Null(await RefusalReason());
    }

    [Theory]
    [InlineData(false, 27.5)]
    [InlineData(true, 22.5)]
    public void NewCardValue_AddsPaymentAndBonus_OrReplacesTheValueWhenFixed(bool fixedValue, decimal expected)
    {
        // The view model is made without running its constructor, so no view, region or services
        // are needed. Only the property setters and NewCardValue run.
        var vm = (CashViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CashViewModel));
        var changed = new List<string>();
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        vm.CardValue = 5m;
        vm.Payment = 20.ToString();
        vm.BonusAmount = 2.5m.ToString();
        vm.IsFixedValue = fixedValue;
        // Without a fixed value, 5 + 20 + 2.5 = 27.5. With a fixed value, the card's 5 is
        // replaced, giving 20 + 2.5 = 22.5.
        Assert.Equal(expected, vm.NewCardValue);
        // Setting the inputs is expected to raise PropertyChanged for NewCardValue.
        Assert.Contains(nameof(vm.NewCardValue), changed);
    }
}
