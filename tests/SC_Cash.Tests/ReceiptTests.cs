/*
 * Creates booking receipts through Receipt.Create and checks what it produces: the PDF file in the
 * receipts folder, the BelegeExtended document in the database and the text written to the port
 * that the BonPrinter setting names, here an ordinary file. PdfText recovers the page's text from
 * the PDF so its lines can be asserted. Each test points HOME at a temporary folder so that
 * MyDocuments resolves inside it, restores HOME in a finally block and copies the logo to the path
 * the receipt builds.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using BookingReceipt.Receipts.CashModule;
using Contracts.Controllers;
using Contracts.Services;
using DataLayer.Repositories;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using MongoDB.Entities;
using Xunit;

namespace SC_Cash.Tests;

[Collection("Database")]
public class ReceiptTests
{
    // The page's text: content streams inflated, glyph ids mapped back through the font's ToUnicode table
    static string PdfText(string path)
    {
        var pdf = File.ReadAllBytes(path);
        // Each "stream" followed by a line break, but not the one in "endstream", marks the start
        // of compressed data; data that is not zlib gives an empty string.
        var streams = Regex.Matches(Encoding.Latin1.GetString(pdf), @"(?<!end)stream\r?\n").Select(m =>
        {
            try { return new StreamReader(new ZLibStream(new MemoryStream(pdf, m.Index + m.Length, pdf.Length - m.Index - m.Length), CompressionMode.Decompress), Encoding.Latin1).ReadToEnd(); }
            catch (InvalidDataException) { return ""; }
        }).ToList();
        // Entries of three four-digit hex groups in angle brackets are read as glyph range lines,
        // the first group's glyph mapped to the character code in the third; a glyph listed twice
        // keeps its first mapping.
        var map = streams.SelectMany(s => Regex.Matches(s, "<(\\w{4})><\\w{4}><(\\w{4})>"))
            .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => (char)Convert.ToInt32(g.First().Groups[2].Value, 16));
        // Each hex string drawn with Tj is cut into four-digit glyph ids and mapped to characters,
        // one line per string; a glyph missing from the map throws KeyNotFoundException.
        return string.Join("\n", streams.SelectMany(s => Regex.Matches(s, "<(\\w+)> Tj")).Select(m => string.Concat(m.Groups[1].Value.Chunk(4).Select(g => map[new string(g)]))));
    }

    /// <summary>
    /// Till 8 creates the extended receipt and till 9 the plain one; only the extended one shows
    /// the new bonus.
    /// </summary>
    [Theory]
    [InlineData(8, true)]
    [InlineData(9, false)]
    public async Task Create_WritesThePdfStoresItAndPrintsTheReceipt(int kasse, bool extended)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var documents = Directory.CreateDirectory(Path.Combine(dir, "Documents")).FullName;
        var printer = Path.Combine(dir, "COM9");
        var controller = new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = $"{kasse}" }).Build()) { LicenseKey = "12345678" };
        await new Setting { Key = "BonPrinter", Value = printer, CashNumber = kasse }.SaveAsync();
        await new Setting { Key = "Clubname", Value = "Golfclub Test", CashNumber = kasse }.SaveAsync();
        // the receipt reads the logo from BaseDirectory + "\Images\Logo-SystemCard.png"
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Images", "Logo-SystemCard.png"), AppContext.BaseDirectory + "\\Images\\Logo-SystemCard.png", true);
        // Worked values: payment 20 plus bonus 2.5 is the 22.5 credited, old value 5 plus 22.5 is
        // the new card value 27.5, and old bonus 1 plus 2.5 is the current bonus 3.5.
        var data = new Data { CardNumber = 4711, BelegNummer = "42", OldValue = 5m, PaymentValue = 20m, BonusAmount = 2.5m, OldBonus = 1m, CurrentBonus = 3.5m, NewCardValue = 27.5m, FirstName = "Eva", LastName = "Muster" };
        var beleg = new BelegeExtended();
        string Printed() => File.Exists(printer) ? Encoding.GetEncoding(858).GetString(File.ReadAllBytes(printer)) : "";

        // the receipts folder is under MyDocuments, here HOME/Documents
        var home = Environment.GetEnvironmentVariable("HOME");
        // HOME is changed for the whole process, so it is restored in finally even when Create
        // throws.
        Environment.SetEnvironmentVariable("HOME", dir);
        try
        {
            await new Receipt(controller, null, new SettingRepository(controller)).Create(data, beleg, extended);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }

        // The PDF goes to Documents\Belege under the temporary HOME, its file name starting with
        // the card number.
        Assert.StartsWith(documents + "\\Belege\\4711-", beleg.Beleg);
        var text = PdfText(beleg.Beleg);
        // The receipt number 42 appears padded to 00042.
        foreach (var line in new[] { "Buchungsbeleg", "Golfclub Test", "4711", "00042", "12345678", "31.12.2099", $"{5m:0.00 €}", $"{22.5m:0.00 €}", $"{20m:0.00 €}", $"{27.5m:0.00 €}", "Name1: Muster" })
            Assert.Contains(line, text);
        Assert.Equal(extended, text.Contains($"{3.5m:0.00 €}"));
        Assert.Equal(27.5m, (await DB.Find<BelegeExtended>().MatchID(beleg.ID).ExecuteSingleAsync()).Data.NewCardValue);

        var printed = Printed();
        Assert.StartsWith("\u001ba\u0001\n\u001b!\0Buchungsbeleg\nGolfclub Test\n", printed);
        // On the printout the card number is padded to eight digits.
        foreach (var line in new[] { "Karten-Nr.:                 00004711", "Partnernummer: 12345678", $"Neuer Bonus:          {3.5m:0.00 €}", $"Zahlbetrag:           {20m:0.00 €}", $"Endguthaben:          {27.5m:0.00 €}", "Name 1: Muster" })
            Assert.Contains(line + "\n", printed);
        // Belege is deleted without recursion, which needs it empty, so the PDF is removed first.
        File.Delete(beleg.Beleg);
        Directory.Delete(documents + "\\Belege\\");
        Directory.Delete(dir, true);
    }

    [Fact]
    public async Task Create_ReleasesThePrinterAndHandsAFailureToTheCaller()
    {
        const int kasse = 10;
        var dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "Documents"));
        var printer = Path.Combine(dir, "COM9");
        var controller = new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = $"{kasse}" }).Build());
        await new Setting { Key = "BonPrinter", Value = printer, CashNumber = kasse }.SaveAsync();
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Images", "Logo-SystemCard.png"), AppContext.BaseDirectory + "\\Images\\Logo-SystemCard.png", true);
        Task Create() => new Receipt(controller, null, new SettingRepository(controller)).Create(new Data { CardNumber = 4712, PaymentValue = 20m }, new BelegeExtended());
        var home = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", dir);
        try
        {
            // the second receipt opens the port the first one used
            await Create();
            // Both headers reach the file only if the first Create released the port before the
            // second opens it.
            await Create();
            Assert.Equal(2, Regex.Matches(Encoding.GetEncoding(858).GetString(File.ReadAllBytes(printer)), "Buchungsbeleg\n").Count);

            await new Setting { Key = "Baudrate", Value = "schnell", CashNumber = kasse }.SaveAsync();
            // A Baudrate that is not a number makes Create throw FormatException out to the
            // caller.
            await Assert.ThrowsAsync<FormatException>(Create);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(dir, true);
        }
    }
}
