using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Repositories;
using DataLayer;
using DatenImportModule.ViewModels;
using DatenImportModule.Views.Interfaces;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation.Regions;
using Xunit;

namespace SC_Cash.Tests;

// DatenkarteViewModel loads here, but Start needs an IHeaderViewModel, which nothing in the test host can implement
// (its Thickness comes from PresentationFramework): so the handler is subscribed as Start subscribes it, and the
// ReadDataEvent lines are published as TerminalService.ReadDatenkarte publishes them.
[Collection("Database")]
public class ImportTests
{
    class View : IDatenkarteView { public IViewModelFirst ViewModel { get; set; } }

    readonly EventAggregator events = new();
    readonly ICardDataService data;
    readonly DatenkarteViewModel vm;

    public ImportTests()
    {
        var controller = new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = "3" }).Build()) { LicenseKey = "12345678" };
        var c = new UnityContainerExtension();
        c.RegisterInstance<IController>(controller);
        new DataLayerModule().RegisterTypes(c);
        data = c.Resolve<ICardDataService>();
        vm = new DatenkarteViewModel(new View(), null, null, data, controller, new AuthenticationService.Services.AuthenticationService(events, new RegionManager(), c, new DebugLogger()) { CurrentUser = new() { ID = "7" } }, events) { CurrentResult = new() };
        events.GetEvent<ReadDataEvent>().Subscribe((Action<string>)Delegate.CreateDelegate(typeof(Action<string>), vm, "TestInsertDataset"), ThreadOption.UIThread, true);
    }

    async Task<List<Data>> Stored(int card, int count)
    {
        var rows = data.Daten.FindByCondition(t => t.CardNumber == card).ToList();
        for (var i = 0; i < 100 && rows.Count < count; i++) { await Task.Delay(20); rows = data.Daten.FindByCondition(t => t.CardNumber == card).ToList(); }
        return rows;
    }

    [Theory]
    // layout A: 16 byte tokens read from the end; the machine's booking, negative
    [InlineData("50 01 50 12 30 20 10 02 01 01 00 71 00 07 2A 00", 710001, "01-02 10:20:30", -1.50, 3012.50, "C", "12345678")]
    // layout B ("54" second to last): two door records per line, the second one checked here
    [InlineData("45 09 03 01 03 00 54 00 15 08 03 01 02 00 54 00", 540003, "01-03 09:45:00", 0, 0, "H", "01")]
    // layout C: one string of hex text, card number as hex ASCII, date yyMMddHHmmss, cents
    [InlineData("X 002A000030303732303030312403151011120000125000000150", 720001, "2024-03-15 10:11:12", 1.50, 12.50, "C", "12345678")]
    public async Task DataCardLineBecomesStoredBooking(string line, int card, string date, double booking, double newValue, string type, string terminal)
    {
        events.GetEvent<ReadDataEvent>().Publish(line);

        var row = Assert.Single(await Stored(card, 1));
        var expected = DateTime.Parse(date.Length > 14 ? date : $"{DateTime.Now.Year}-{date}");
        Assert.Equal((expected, (decimal)booking, (decimal?)newValue, type, "B", 3, terminal, "7"),
            (row.BookingDate.ToLocalTime(), row.BookingValue, row.NewCardValue, row.DataType, row.CostType, row.CashNumber, row.Terminal, row.User.ID));
        Assert.Contains(vm.CurrentResult, r => r.CardNumber == card);
    }

    // A line of the two-record layout too short to carry a reader and read-out time is passed over
    [Fact]
    public async Task AShortLineInTheTwoRecordLayoutIsPassedOver()
    {
        events.GetEvent<ReadDataEvent>().Publish("01 02 03 04 54 00");
        events.GetEvent<ReadDataEvent>().Publish("45 09 03 01 05 00 54 00 15 08 03 01 04 00 54 00");

        Assert.Equal("01", Assert.Single(await Stored(540005, 1)).Terminal);
    }

    [Fact]
    public async Task ReadingTheSameRecordAgainIsListedAsDuplicateAndNotStored()
    {
        const string line = "X 002A000030303732303030322403161011120000125000000150";
        events.GetEvent<ReadDataEvent>().Publish(line);
        await Stored(720002, 1);
        events.GetEvent<ReadDataEvent>().Publish(line);
        for (var i = 0; i < 100 && vm.CurrentResult.Count < 2; i++) await Task.Delay(20);

        Assert.Equal(new[] { "C", "C DOPPELT" }, vm.CurrentResult.Select(r => r.DataType));
        Assert.Single(data.Daten.FindByCondition(t => t.CardNumber == 720002).ToList());
    }
}
