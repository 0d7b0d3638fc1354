/*
 * Runs the data layer's repositories against the shared test database, each test building its own
 * Unity container the way the program's start does. Many writes return before the document is
 * stored, so the tests poll with Eventually until the value shows. Covered are per-till settings,
 * new customer ids and card ownership, seeded users and payment methods, counters for data card,
 * receipt and invoice numbers, records with their data rows, blacklist entries, turnover sums and
 * debug messages. Tests use card numbers and names of their own so their rows do not collide in
 * the shared collections.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.Services;
using DataLayer;
using DataLayer.Repositories;
using DebugService;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using MongoDB.Driver;
using MongoDB.Entities;
using Prism.Ioc;
using Xunit;
using Record = DomainClasses.Models.Record;

namespace SC_Cash.Tests;

/// <summary>
/// Tests in one xUnit collection do not run in parallel, so tests that share this database wait for
/// each other.
/// </summary>
[Collection("Database")]
public class DataLayerTests
{
    // The container as the start builds it: the till's controller, IDebug, the data layer's and the debug service's registrations
    private static UnityContainerExtension Container(int kasse = 1)
    {
        var c = new UnityContainerExtension();
        // Kasse becomes the till number that settings and data rows are filed under, and
        // ServicePassword is the password the seeded Service user gets.
        c.RegisterInstance<IController>(new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = kasse.ToString(), ["ServicePassword"] = "Dienst123" }).Build()));
        c.Register<IDebug, DebugMessage>();
        new DataLayerModule().RegisterTypes(c);
        new DebugServiceModule().RegisterTypes(c);
        // The locator is process-wide, so after Container(1) and Container(2) it holds till 2's
        // container.
        ContainerLocator.SetContainerExtension(c);
        return c;
    }

    // The writes are async void: wait until the stored value shows
    private static async Task Eventually<T>(T expected, Func<Task<T>> get)
    {
        var value = await get();
        // Up to 100 further reads, 20 ms apart, so roughly two seconds pass before the assertion
        // reports the last value read.
        for (var i = 0; i < 100 && !Equals(value, expected); i++) { await Task.Delay(20); value = await get(); }
        Assert.Equal(expected, value);
    }

    [Fact]
    public async Task SettingsArePerTillLanguageIsSharedAndMissingKeysGiveTheDefault()
    {
        // Both tills write to one settings collection; the per-till values below show that entries
        // are kept apart by till number.
        var till1 = Container(1).Resolve<ISettingRepository>();
        var till2 = Container(2).Resolve<ISettingRepository>();
        till1.SetKey("DL Preis", 1.5m);
        till2.SetKey("DL Preis", 2.5m);
        // Written by till 2 but read through till 1 below, which shows the language is not bound
        // to a till.
        till2.SetKey("Language", "en-US");
        await Eventually(1.5m, () => till1.GetKey<decimal>("DL Preis", 0m));
        await Eventually(2.5m, () => till2.GetKey<decimal>("DL Preis", 0m));
        await Eventually("en-US", () => till1.GetKey<string>("Language"));
        // A second save of a key that already exists must replace its value.
        till1.SetKey("DL Preis", 3m);
        await Eventually(3m, () => till1.GetKey<decimal>("DL Preis", 0m));
        // A key never written gives the default passed in, or default(T) when none is given, so 0
        // for int.
        Assert.Equal(7m, await till1.GetKey<decimal>("DL fehlt", 7m));
        Assert.Equal(0, await till1.GetKey<int>("DL fehlt"));
    }

    [Fact]
    public async Task ModuleStartRecordsTheVersionAndCreatesTheUnknownCustomerOnce()
    {
        var c = Container();
        // Removing the unknown customer first makes OnInitialized create it again, and the count
        // of exactly one shows it is not created twice.
        await DB.Collection<Customer>().DeleteManyAsync(t => t.CustomerId == -1);
        new DataLayerModule().OnInitialized(c);
        var customers = c.Resolve<ICustomerRepository>();
        await Eventually(1, () => Task.FromResult(customers.FindByCondition(t => t.CustomerId == -1).Count()));
        Assert.Equal("UNBEKANNT", (await customers.FindById(-1)).LastName);
        // The start also saves the controller's software version under the Version setting.
        await Eventually(c.Resolve<IController>().SoftwareVersion, () => c.Resolve<ISettingRepository>().GetKey<string>("Version"));
    }

    [Fact]
    public async Task NewCustomersGetTheNextCustomerId()
    {
        var customers = Container().Resolve<ICustomerRepository>();
        var first = new Customer("DL-Neu", "Eins") { Email = "eins@example.org" };
        // Not awaited; the id is assigned during the update, and the next new customer must get
        // first's id plus one.
        customers.Update(first);
        await Eventually(1, () => Task.FromResult(customers.FindByCondition(t => t.LastName == "DL-Neu").Count()));
        customers.Update(new Customer("DL-Neu", "Zwei"));
        await Eventually(first.CustomerId + 1, () => Task.FromResult(customers.FindByCondition(t => t.LastName == "DL-Neu" && t.FirstName == "Zwei").Select(t => t.CustomerId).FirstOrDefault()));
        Assert.True(first.CustomerId > 0);
        // IsEmail is true here because the customer has an e-mail address.
        Assert.True(first.IsEmail);
    }

    [Fact]
    public async Task ANewCustomerHasItsIdWhenTheUpdateEndsAndADeletedOneIsDeletedOnce()
    {
        var customers = Container().Resolve<ICustomerRepository>();
        var drei = new Customer("DL-Weg", "Drei");
        // Awaited, so the id is set and the row can be found as soon as Update returns, without
        // polling.
        await customers.Update(drei);
        Assert.True(drei.CustomerId > 0);
        Assert.Equal(drei.CustomerId, customers.FindByCondition(t => t.LastName == "DL-Weg").Single().CustomerId);
        customers.Delete(drei);
        await Eventually(0, () => Task.FromResult(customers.FindByCondition(t => t.LastName == "DL-Weg").Count()));
        // Deleting a customer that is already gone, or one never stored, must not throw.
        customers.Delete(drei);
        customers.Delete(new Customer("DL-Weg", "Nie"));
    }

    [Fact]
    public async Task CardsGoFromTheUnknownCustomerToTheirOwner()
    {
        var customers = Container().Resolve<ICustomerRepository>();
        var anna = new Customer("DL-Karte", "Anna") { CustomerId = 90001 };
        // With true, an unknown card is attached to the unknown customer -1 and
        // GetCustomerObjByCard then finds that customer. Without it, the card only appears on the
        // returned object and no stored customer holds it.
        Assert.Equal(-1, (await customers.GetCustomerByCard("81000001", true)).CustomerId);
        Assert.Equal(-1, (await customers.GetCustomerObjByCard("81000001")).CustomerId);
        Assert.Contains((await customers.GetCustomerByCard("81000002")).Cards, t => t.CardNumber == "81000002");
        Assert.Null(await customers.GetCustomerObjByCard("81000002"));
        // Assigning moves the card away from -1 to its owner; assigning the same card to a second
        // customer is refused with false and leaves the first owner.
        Assert.True(await customers.AssignCardToCustomer("81000001", DateTime.Today, "Kundenkarte", anna));
        Assert.False(await customers.AssignCardToCustomer("81000001", DateTime.Today, "Kundenkarte", new Customer("DL-Karte", "Ben") { CustomerId = 90002 }));
        Assert.Equal(90001, (await customers.GetCustomerByCard("81000001")).CustomerId);
        Assert.DoesNotContain((await customers.FindById(-1)).Cards, t => t.CardNumber == "81000001");
    }

    [Fact]
    public async Task ThreeUsersAreSeededAndTheirPasswordsKept()
    {
        var users = Container().Resolve<IUserRepository>();
        // With every user removed, GetActiveUsers seeds the three default users on its next read.
        await DB.Collection<User>().DeleteManyAsync(t => true);
        var seeded = await users.GetActiveUsers();
        Assert.Equal(new[] { "Admin", "Service", "Standardnutzer" }, seeded.Select(t => t.UserName));
        Assert.Equal(new[] { "AdminRole", "AdminRole", "UserRole" }, seeded.Select(t => t.Roles.Single()));
        Assert.Equal("Dienst123", seeded[1].Password); // the configuration's, none in the code
        // The standard user starts without a password until one is saved.
        Assert.Null(users.GetStandardUserPassword());
        Assert.True(users.SaveNewPasswordFromUser(seeded[2], "Neu12345"));
        Assert.Equal("Neu12345", users.GetStandardUserPassword());
        Assert.True(users.SaveNewPasswordFromUser(seeded[0], "Admin123"));
        // Even after deleting the Service user, the next read still lists three users, and the
        // admin's new password is kept.
        await users.DeleteUserAsync(seeded[1]);
        var again = await users.GetActiveUsers();
        Assert.Equal(3, again.Count);
        Assert.Equal("Admin123", again[0].Password);
    }

    [Fact]
    public async Task DataCardNumbersAreCountedPerLicenceKey()
    {
        var protocols = Container().Resolve<IProtocolRepository>();
        // A protocol stored for key C before any number was asked for; the numbers below show each
        // key counts from 10000001 up by one.
        await new Protocol { Acceptance = "DL-KEY-C" }.SaveAsync();
        Assert.Equal(10000001L, await protocols.GetNextDataCardNumber("DL-KEY-A"));
        Assert.Equal(10000002L, await protocols.GetNextDataCardNumber("DL-KEY-A"));
        Assert.Equal(10000001L, await protocols.GetNextDataCardNumber("DL-KEY-B"));
        Assert.Equal(10000001L, await protocols.GetNextDataCardNumber("DL-KEY-C"));
        // Asking for C's number marks the protocol already stored as a data card, and no second
        // protocol is added for C.
        Assert.True(protocols.FindByCondition(t => t.Acceptance == "DL-KEY-C").Single().IsDataCard);
    }

    [Fact]
    public async Task ARecordIsSavedWithItsDataRow()
    {
        // Till 2's container, so the stored data row must carry cash number 2.
        var c = Container(2);
        var records = c.Resolve<IRecordRepository>();
        var daten = c.Resolve<IDataRepository>();
        var record = new Record { CardNumber = "7300001", PaymentValue = 20m, BookingValue = 25m, BookingDate = DateTime.Today };
        records.InsertRecord(record);
        await Eventually(1, () => Task.FromResult(daten.FindByCondition(t => t.CardNumber == 7300001).Count()));
        var data = daten.FindByCondition(t => t.CardNumber == 7300001).Single();
        Assert.Equal(2, data.CashNumber);
        Assert.Equal(20m, data.PaymentValue);
        // The data row refers back to the record it was saved with through AutomaticCharging.
        Assert.Equal(record.ID, data.AutomaticCharging.ID);
        Assert.Equal(record.ID, records.GetLastRecord("7300001").ID);
    }

    [Fact]
    public async Task BlacklistEntriesAreStoredFoundAndRemoved()
    {
        var blacklist = (BlacklistCardRepository)Container().Resolve<IBlacklistCardRepository>();
        var entry = new BlacklistCard { CardNumber = "7400001", Reason = "verloren", Date = DateTime.Today };
        blacklist.Insert(entry);
        await Eventually("verloren", () => Task.FromResult(blacklist.FindByCondition(t => t.CardNumber == "7400001").SingleOrDefault()?.Reason));
        Assert.Equal("7400001", (await blacklist.FindById(entry.ID)).CardNumber);
        blacklist.Delete(entry);
        await Eventually(0, () => Task.FromResult(blacklist.FindAll().Count(t => t.CardNumber == "7400001")));
    }

    [Fact]
    public async Task TurnoverSumsAndCountsCoverAllYearsAndThePreviousYear()
    {
        var daten = Container().Resolve<IDataRepository>();
        var year = DateTime.Today.Year;
        // Worked sums: all years for cards 7500001 and 7500002 give 10 + 20 + 5.5 = 35.5 in 3
        // bookings, the previous year alone 20 + 5.5 = 25.5 in 2, and 7500003 is not in the list.
        // The bonus of 7500001 adds both years, 1 + 2 = 3, and a card with no rows gives 0.
        foreach (var (card, y, pay, bonus) in new[] { (7500001, year, 10m, 1m), (7500001, year - 1, 20m, 2m), (7500002, year - 1, 5.5m, 0m), (7500003, year - 1, 99m, 9m) })
            await new Data { CardNumber = card, BookingDate = new DateTime(y, 6, 15), PaymentValue = pay, BonusAmount = bonus }.SaveAsync();
        var cards = new List<string> { "7500001", "7500002" };
        Assert.Equal((35.5m, 3), await daten.GetUmsatz(cards));
        Assert.Equal((25.5m, 2), await daten.GetUmsatzVorjahr(cards));
        Assert.Equal(3m, await daten.GetCurrentBonus("7500001"));
        Assert.Equal(0m, await daten.GetCurrentBonus("7500009"));
    }

    // The statistic's name filter takes the name as the grid shows it
    [Fact]
    public async Task BookingsAreFoundByTheNameAsShown()
    {
        var daten = Container().Resolve<IDataRepository>();
        foreach (var (card, first, last) in new[] { (7700001, "Hans", "Meier"), (7700002, "Eva", "Meier"), (7700003, "Hans", "Müller") })
            await new Data { CardNumber = card, FirstName = first, LastName = last }.SaveAsync();
        // Namen is matched with Contains, so "Hans Meier" picks one booking while "Meier" picks
        // both with that last name.
        int[] Found(string name) => [.. daten.FindAll().Where(t => t.CardNumber > 7700000 && t.CardNumber < 7700004).Where(t => t.Namen.Contains(name)).ToList().Select(t => t.CardNumber).Order()];
        Assert.Equal([7700001], Found("Hans Meier"));
        Assert.Equal([7700001, 7700002], Found("Meier"));
    }

    // Two overlapping first saves of one key for one till, as the init card screen makes them
    [Fact]
    public async Task OverlappingSavesOfANewKeyLeaveOneSettingWithTheLastValue()
    {
        // Twenty tills, 1601 to 1620, each saving the same new key twice without awaiting, so the
        // two first saves overlap.
        var tills = Enumerable.Range(1601, 20).Select(k => Container(k).Resolve<ISettingRepository>()).ToList();
        foreach (var till in tills)
        {
            till.SetKey("SMSIndex", 1);
            till.SetKey("SMSIndex", 2);
        }
        foreach (var till in tills) await Eventually(2, () => till.GetKey<int>("SMSIndex", 0));
        // Exactly one SMSIndex document per till must remain, holding 2, the value of the later
        // save.
        Assert.All(Enumerable.Range(1601, 20), k => Assert.Single(DB.Collection<Setting>().AsQueryable().Where(t => t.Key == "SMSIndex" && t.CashNumber == k).ToList()));
    }

    [Fact]
    public async Task ReceiptAndInvoiceNumbersAreDatedAndDistinct()
    {
        var c = Container();
        var daten = c.Resolve<IDataRepository>();
        var records = c.Resolve<IRecordRepository>();
        // Tuple elements are evaluated left to right, so each second number is created after the
        // first.
        var (r1, r2) = (await daten.CreateReceiptNumber(), await daten.CreateReceiptNumber());
        var (i1, i2) = (await records.CreateInvoiceNumber(), await records.CreateInvoiceNumber());
        // Receipt numbers start with today's date and B, invoice numbers with today's date and R.
        Assert.StartsWith($"{DateTime.Today:yyyy-MM-dd}-B-", r1.Number);
        Assert.StartsWith($"{DateTime.Today:yyyy-MM-dd}-R-", i1.Number);
        Assert.NotEqual(r1.Number, r2.Number);
        Assert.NotEqual(i1.Number, i2.Number);
        // The number returned is also the one stored under that document's id.
        Assert.Equal(r1.Number, (await DB.Find<ReceiptNumber>().MatchID(r1.ID).ExecuteSingleAsync()).Number);
    }

    [Fact]
    public async Task AnAdminRoleIsStoredOnceHoweverOftenItIsSaved()
    {
        // given has its Id set in advance, fresh gets one on its first save; each is saved twice
        // and must still occur exactly once.
        var (given, fresh) = (new AdminRole { Id = Guid.NewGuid() }, new AdminRole());
        foreach (var role in new[] { given, given, fresh, fresh }) await role.SaveAsync();
        Assert.NotEqual(Guid.Empty, fresh.Id);
        Assert.Equal(1, await DB.Collection<AdminRole>().CountDocumentsAsync(t => t.Id == given.Id));
        Assert.Equal(1, await DB.Collection<AdminRole>().CountDocumentsAsync(t => t.Id == fresh.Id));
    }

    [Fact]
    public async Task SetDebugStoresADebugMessage()
    {
        Container().Resolve<IDebugServices>().SetDebug("DL Testmeldung", 12.5m);
        // Read back as object because MessageDetails holds the decimal passed to SetDebug, and
        // Equals compares it with the boxed 12.5m.
        await Eventually<object>(12.5m, async () => (await DB.Find<DebugMessage>().Match(t => t.Message == "DL Testmeldung").ExecuteFirstAsync())?.MessageDetails);
    }

    [Fact]
    public async Task PaymentMethodsAreSeededWithTheirNames()
    {
        // Ordered by ID, the seeded payment methods show these five display names.
        var names = (await Container().Resolve<ICardDataService>().GetPaymentMethods()).OrderBy(t => t.ID).Select(t => t.DisplayName);
        Assert.Equal(new[] { "Bar (B)", "EC-Zahlung (EC)", "Rechnung (Rg)", "Chipreturn (CR)", "freue Chips Mannschaft (M)" }, names);
    }
}
