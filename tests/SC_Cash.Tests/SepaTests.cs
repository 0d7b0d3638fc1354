/*
 * Checks that the SEPA service, resolved from a Unity container wired with the program's
 * appsettings.json plus per-test overrides, cleans a customer's IBAN, logs a message when bank
 * data or a payment value is missing, and throws when the sender account is not accepted. Each
 * call to Sepa builds a new container, so no state is shared between cases except the copied
 * bank-code file.
 */
using System.IO;
using Contracts.ContentServices;
using Contracts.Controllers;
using DataLayer;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using Prism.Ioc;
using Prism.Logging;
using Xunit;
using Record = DomainClasses.Models.Record;

namespace SC_Cash.Tests;

/// <summary>
/// Tests in one xUnit collection run one after another, so these never overlap the other tests that
/// use the database or the card.
/// </summary>
[Collection("Database")]
public class SepaTests
{
    /// <summary>
    /// Keeps only the message text so a test can look for one exact log line; category and priority
    /// are dropped.
    /// </summary>
    private class Logger : ILoggerFacade
    {
        public List<string> Lines = [];
        public void Log(string message, Category category, Priority priority) => Lines.Add(message);
    }

    // The sender's address as the program's configuration gives it, with the settings given over it
    static ISepa Sepa(ILoggerFacade logger, Dictionary<string, string> settings)
    {
        // The code reads BaseDirectory + "\Templates\blz_2013_09_09_txt.txt": on Linux that is one file name
        var blz = AppDomain.CurrentDomain.BaseDirectory + "\\Templates\\blz_2013_09_09_txt.txt";
        // The copy is made only when the target is missing, so later calls reuse it; Path.Combine
        // builds the source with the platform's separator.
        if (!File.Exists(blz)) File.Copy(Path.Combine(AppContext.BaseDirectory, "Templates", "blz_2013_09_09_txt.txt"), blz);
        // Sources added later win, so the in-memory settings override the JSON file's values for
        // the same keys.
        var controller = new Controller(new ConfigurationBuilder().AddJsonFile(Path.Combine(DatabaseFixture.RepositoryRoot, "SC_Cash", "src", "appsettings.json"))
            .AddInMemoryCollection(settings).Build());
        var c = new UnityContainerExtension();
        // The controller and logger are registered before the modules so that the resolved ISepa
        // is built with this test's configuration and logger.
        c.RegisterInstance<IController>(controller).RegisterInstance<ILoggerFacade>(logger);
        new DataLayerModule().RegisterTypes(c);
        new SepaModule.SepaModule().RegisterTypes(c);
        return c.Resolve<ISepa>();
    }

    /// <summary>
    /// A null IBAN gives a customer with no Bank at all, which is the case the service logs instead
    /// of processing.
    /// </summary>
    static Record Record(string iban, decimal payment) => new()
    {
        PaymentValue = payment,
        InvoiceNumber = new InvoiceNumber { Number = "R-1" },
        Customer = new Customer { FirstName = "Erika", LastName = "Muster", Bank = iban == null ? null : new Bank { Iban = iban, Bic = "COBA DEFF XXX" } }
    };

    /// <summary>
    /// The first case loses its spaces and slash, the second has no bank, and the third has a zero
    /// payment and keeps its IBAN exactly as given.
    /// </summary>
    [Theory]
    [InlineData("DE89 3704 0044/0532 0130 00", 12.34, "DE89370400440532013000", null)]
    [InlineData(null, 12.34, null, "Kunde Erika Muster hat keine Bankverbindung")]
    [InlineData("DE89 3704 0044 0532 0130 00", 0, "DE89 3704 0044 0532 0130 00", "Rechnungswert des Kunden Erika Muster ist 0")]
    public void CreateRunsThroughARecordWithAndWithoutBankData(string iban, double payment, string ibanAfter, string log)
    {
        var logger = new Logger();
        var record = Record(iban, (decimal)payment);

        Sepa(logger, new() { ["Kasse"] = "17", ["Iban"] = "DE02120300000000202051", ["Bic"] = "BYLADEM1001" }).Create(record);

        Assert.Equal(ibanAfter, record.Customer.Bank?.Iban);
        Assert.Equal(log != null, logger.Lines.Contains(log));
    }

    // The program's configuration leaves the sender's IBAN and BIC empty
    [Theory]
    [InlineData(null, null)]
    [InlineData("DE02120300000000202052", "BYLADEM1001")]
    [InlineData("DE02120300000000202051", "BYLADEM")]
    public void CreateRefusesASenderAccountThatIsNotValid(string iban, string bic)
    {
        var settings = new Dictionary<string, string> { ["Kasse"] = "17" };
        // With a null IBAN, neither key is set and the file's empty values apply; otherwise the
        // IBAN differs in its last digit from the one the first test accepts, or the BIC has 7
        // characters instead of 11.
        if (iban != null) (settings["Iban"], settings["Bic"]) = (iban, bic);

        // The customer's own bank data is the one the first test accepts, so the exception can
        // only come from the sender settings.
        Assert.Throws<ArgumentException>(() => Sepa(new Logger(), settings).Create(Record("DE89370400440532013000", 12.34m)));
    }
}
