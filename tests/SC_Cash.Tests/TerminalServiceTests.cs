/*
 * Writes each kind of card through TerminalService on the virtual reader and reads it back through
 * the same service: customer, init, date, door, blacklist and data cards. xUnit creates a new
 * instance for every test, so the constructor blanks the card before each one. Several block 1
 * identifiers are stored reversed, which is why the tests reverse them with Rev before comparing.
 */
using ConnectionCenter;
using Contracts.Events;
using DomainClasses.Models;
using PCSC;
using Prism.Events;
using Xunit;

namespace SC_Cash.Tests;

// The terminal service on the virtual reader; each test starts with a blank card (the cash tests use the same card, hence one collection).
[Collection("Database")]
public class TerminalServiceTests
{
    /// <summary>
    /// Only the data card test subscribes to this aggregator, to collect the lines that
    /// ReadDatenkarte publishes.
    /// </summary>
    readonly EventAggregator events = new();
    readonly TerminalService t;

    public TerminalServiceTests()
    {
        t = new TerminalService(new ContextFactory(), events);
        BlankCard(t);
    }

    internal static void BlankCard(TerminalService t)
    {
        // Block 0 is never written; blocks 1 to 63 all get the service's empty block.
        for (int b = 1; b < 64; b++) t.WriteBlock(b, t.EmptyBlockBytes);
    }

    static string Rev(string s) => new(s.Reverse().ToArray());

    // A customer card as issued for this licence: the program itself writes no licence onto a card
    internal static void IssuedCustomerCard(TerminalService t) => t.WriteBlock(1, System.Text.Encoding.ASCII.GetBytes(Rev("K000004912345678")));

    [Fact]
    public async Task TerminalService_BlankCard()
    {
        // After blanking, the reader still starts, but block 1 reads back empty and every card
        // check fails.
        Assert.True(await t.IntializeReader());
        Assert.Equal("ACS ACR122 0", t.CurrentTerminal);
        Assert.Equal("", t.ReadBlock(1));
        Assert.False(t.GetCustomerIdentification("0049", "12345678"));
        Assert.False(t.IsKundenkarte("12345678", "0049"));
        // A blank card gives false with the error flag set and a balance of 0 cents.
        Assert.False(t.GetCardData(out var nr, out _, out var error, out _, out var cent));
        Assert.True(error);
        Assert.Equal(0, cent);
        Assert.Empty(t.ReadDatenkarte());
    }

    [Fact]
    public void TerminalService_CustomerCard()
    {
        t.WriteKundenkarte("0049", "12345678", "4711");
        // WriteKundenkarte alone does not make IsKundenkarte true; it becomes true only once block
        // 1 also holds the issued identity.
        Assert.False(t.IsKundenkarte("12345678", "0049"));
        IssuedCustomerCard(t);
        Assert.True(t.IsKundenkarte("12345678", "0049"));
        Assert.True(t.GetCardData(out var nr, out var cat, out var error, out var valid, out var cent));
        // The number comes back padded to eight digits, for example 4711 as 00004711, together
        // with category 31, validity 31 12 99 and no balance.
        Assert.Equal(("00004711", "31", false, "31 12 99", 0), (nr, cat, error, valid, cent));

        t.WriteBoerse(4, 1234);
        // The validity is read back as day, month and two-digit year, so 31 May 2027 becomes 31 05
        // 27; the purse value 1234 reads back as 1234 cents.
        t.WriteCategoryValidity(12, new DateTime(2027, 5, 31));
        t.GetCardData(out nr, out cat, out error, out valid, out cent);
        Assert.Equal(("00004711", "12", false, "31 05 27", 1234), (nr, cat, error, valid, cent));
    }

    [Fact]
    public async Task TerminalService_InitCard()
    {
        await t.WriteInitKarte(false, "0A", "FF FF", "0049", "12345678", "01 50", "01", "02 00", "03 25", "00 75", false, "050510", true, "+4915100000000", 31);
        Assert.True(t.GetCustomerIdentification("0049", "12345678"));
        bool ds = true, door = true, del = false;
        string leser = "", dgv = "", p3 = "", lk = "", cc = "", min = "", p2 = "", p1 = "", p4 = "", ppt = "", mobil = "";
        // The ref variables start with values that differ from what was written (ds and door true,
        // del false), so the assertions show that each one is overwritten.
        t.ReadInitKarte(ref ds, ref leser, ref dgv, ref p3, ref lk, ref cc, ref min, ref p2, ref p1, ref p4, ref door, ref ppt, ref del, ref mobil);
        Assert.Equal((false, "0A", false, "050510", true, "+4915100000000"), (ds, leser, door, ppt, del, mobil));
        // A price written as 01 50 reads back as 015000, and dividing by 10000 gives 1.50.
        Assert.Equal(new[] { 1.50m, 2.00m, 3.25m, 0.75m }, new[] { p1, p2, p3, p4 }.Select(p => decimal.Parse(p) / 10000));

        // The door reader variant overwrites the same fields, for example 01 00 reads back as
        // 010000, and its block 1 starts with IT once reversed.
        t.WriteInitKarteTuerleser(true, "03", "FF FF", "0049", "12345678", "01 00", "01", "00 00", "00 00", "00 00", true, "010203", false);
        t.ReadInitKarte(ref ds, ref leser, ref dgv, ref p3, ref lk, ref cc, ref min, ref p2, ref p1, ref p4, ref door, ref ppt, ref del, ref mobil);
        Assert.Equal((true, "03", true, "010203", "010000"), (ds, leser, door, ppt, p1));
        Assert.StartsWith("IT", Rev(t.ReadBlock(1)));
    }

    [Fact]
    public void TerminalService_DateAndDoorCards()
    {
        t.WriteDatumKarte(new DateTime(2024, 3, 9), "12:34:56");
        Assert.StartsWith("UD", Rev(t.ReadBlock(1)));
        // Block 2 holds the date as dd.MM.yy, followed directly by the time with no separator.
        Assert.Equal("09.03.2412:34:56", t.ReadBlock(2));

        t.WriteOpendoorCard("08:00-12:00", "13:00-18:00", "0049", "22457002");
        // Block 1 holds OZ, the six-digit country code and the card number; the two time ranges
        // are stored in blocks 2 and 4.
        Assert.Equal("OZ00004922457002", Rev(t.ReadBlock(1)));
        Assert.Equal(("08:00-12:00", "13:00-18:00"), (t.ReadBlock(2), t.ReadBlock(4)));
    }

    [Fact]
    public void TerminalService_Blacklist()
    {
        IssuedCustomerCard(t);
        // 84 eight-digit numbers, from 10000001 to 10000084.
        var list = Enumerable.Range(1, 84).Select(i => new BlacklistCard { CardNumber = (10000000 + i).ToString() });
        Assert.True(t.WriteBlacklist(list, 1));
        // Block 6 holds 01 followed by the count as four digits: 0084.
        Assert.Equal("010084", t.ReadBlock(6));
        // Blocks 8 to 63 are 56 blocks; leaving out the 14 where b % 4 == 3 gives 42 blocks, and
        // with two numbers per block that makes 84.
        var blocks = Enumerable.Range(8, 56).Where(b => b % 4 != 3).Select(t.ReadBlock);
        Assert.Equal(list.Select(c => c.CardNumber), blocks.SelectMany(s => new[] { s[..8], s[8..] }));
        // Writing the blacklist leaves the customer identity in block 1 intact.
        Assert.True(t.IsKundenkarte("12345678", "0049"));
    }

    [Fact]
    public async Task TerminalService_DataCard()
    {
        // The semaphore starts at 0 with a maximum of 1, so a count of 1 afterwards shows that
        // WriteDatenkarte released it exactly once.
        var semaphore = new SemaphoreSlim(0, 1);
        Assert.True(await t.WriteDatenkarte(1, "0049", "12345678", "00000042", semaphore));
        Assert.Equal(1, semaphore.CurrentCount);
        Assert.Equal("00000042", t.ReadBlock(2));
        // Under this terminal name, block 1 is returned as space-separated pairs; the name is set
        // back so the rest of the test reads in the default form.
        t.CurrentTerminal = "ACR122U-RF";
        Assert.EndsWith("41 44", t.ReadBlock(1));
        t.CurrentTerminal = "ACS ACR122 0";

        // a machine's record, read back by DatenkarteViewModel from the reversed tokens
        t.WriteBlockDatenkarte(4, Convert.FromHexString("5001501230271509035634120007" + "1A00"));
        var got = new List<string>();
        // The subscription is made before ReadDatenkarte, so every line it returns is also
        // published.
        events.GetEvent<ReadDataEvent>().Subscribe(got.Add);
        var lines = t.ReadDatenkarte();
        Assert.Equal(lines, got);
        var r = got.Single().Split(' ').Reverse().ToArray();
        // After reversal, the last bytes 1A 00 give 001A = 0x1A, then 07, then 00 12 34 56 =
        // 123456, then the time 03-09 15:27:30, and the last two tokens 01 50 give 150 / 100 =
        // 1.50, negated.
        Assert.Equal((0x1AL, "07", 123456, "03-09 15:27:30", -1.50m), (Convert.ToInt64(r[0] + r[1], 16), r[2], int.Parse(r[3] + r[4] + r[5] + r[6]), $"{r[7]}-{r[8]} {r[9]}:{r[10]}:{r[11]}", -decimal.Parse(r[14] + r[15]) / 100));
    }
}
