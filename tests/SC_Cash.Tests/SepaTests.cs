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

[Collection("Database")]
public class SepaTests
{
    private class Logger : ILoggerFacade
    {
        public List<string> Lines = [];
        public void Log(string message, Category category, Priority priority) => Lines.Add(message);
    }

    [Theory]
    [InlineData("DE89 3704 0044/0532 0130 00", 12.34, "DE89370400440532013000", null)]
    [InlineData(null, 12.34, null, "Kunde Erika Muster hat keine Bankverbindung")]
    [InlineData("DE89 3704 0044 0532 0130 00", 0, "DE89 3704 0044 0532 0130 00", "Rechnungswert des Kunden Erika Muster ist 0")]
    public void CreateRunsThroughARecordWithAndWithoutBankData(string iban, double payment, string ibanAfter, string log)
    {
        // The code reads BaseDirectory + "\Templates\blz_2013_09_09_txt.txt": on Linux that is one file name
        var blz = AppDomain.CurrentDomain.BaseDirectory + "\\Templates\\blz_2013_09_09_txt.txt";
        if (!File.Exists(blz)) File.Copy(Path.Combine(AppContext.BaseDirectory, "Templates", "blz_2013_09_09_txt.txt"), blz);
        // The sender's address as the program's configuration gives it
        var controller = new Controller(new ConfigurationBuilder().AddJsonFile(Path.Combine(DatabaseFixture.RepositoryRoot, "021_SCCashViewModels", "src", "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string> { ["Kasse"] = "17" }).Build());
        var logger = new Logger();
        var c = new UnityContainerExtension();
        c.RegisterInstance<IController>(controller).RegisterInstance<ILoggerFacade>(logger);
        new DataLayerModule().RegisterTypes(c);
        new SepaModule.SepaModule().RegisterTypes(c);
        var record = new Record
        {
            PaymentValue = (decimal)payment,
            InvoiceNumber = new InvoiceNumber { Number = "R-1" },
            Customer = new Customer { FirstName = "Erika", LastName = "Muster", Bank = iban == null ? null : new Bank { Iban = iban, Bic = "COBA DEFF XXX" } }
        };

        c.Resolve<ISepa>().Create(record);

        Assert.Equal(ibanAfter, record.Customer.Bank?.Iban);
        Assert.Equal(log != null, logger.Lines.Contains(log));
    }
}
