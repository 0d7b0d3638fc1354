/*
 * Fills the form fields of the booking receipt template from a booking, flattens them into page
 * text and saves the PDF into the card data service's file storage. It then checks three things:
 * the written file has no form left, the field values appear as string operands in the first
 * page's content streams, and the stored copy equals the file byte for byte.
 */
using System.IO;
using System.Text;
using Contracts.Controllers;
using Contracts.Repositories;
using DataLayer;
using DomainClasses.Models;
using iText.Forms;
using iText.Kernel.Pdf;
using Microsoft.Extensions.Configuration;
using PdfSharpCore.Pdf.Advanced;
using Prism.Ioc;
using Xunit;

namespace SC_Cash.Tests;

[Collection("Database")]
public class CardBackTests
{
    [Fact]
    public void ReceiptIsFilledFromTheBookingFlattenedAndStored()
    {
        // One temporary directory holds the output PDF and also the storage database, which the
        // Storage connection string points to.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var c = new UnityContainerExtension();
        c.RegisterInstance<IController>(new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:Storage"] = Path.Combine(dir, "Storage") }).Build()));
        new DataLayerModule().RegisterTypes(c);
        var cardService = c.Resolve<ICardDataService>();
        // The booking and the fields as CardBackViewModel.CreateBeleg fills them (the view model itself needs WPF)
        var data = new Data { PaymentValue = -12.34m, BookingValue = -12.34m, CardNumber = 4711, FirstName = "Erika", LastName = "Muster" };
        var file = Path.Combine(dir, "4711.pdf");
        var pdfDoc = new PdfDocument(new PdfReader(Path.Combine(DatabaseFixture.RepositoryRoot, "CardBackModule", "src", "Templates", "Buchungsbeleg.pdf")), new PdfWriter(file));
        var form = PdfAcroForm.GetAcroForm(pdfDoc, true);
        form.SetGenerateAppearance(true);
        foreach (var (name, value) in new[] { ("txtPartnerID", "00000001"), ("txtPartner", "Golfanlage"), ("txtKostenart", ""), ("txtBeleg", "00042"),
            ("txtCardNumber", data.CardNumber.ToString()), ("txtDatum", "01.02.2025 10:00"), ("txtValueBefore", $"{-data.PaymentValue:0.00}"),
            ("txtValue", $"{data.PaymentValue:0.00}"), ("txtValueAfter", $"{0.00M:0.00}"), ("txtName1", data.Namen), ("txtName2", ""), ("txtStreet", ""), ("txtCity", ""), ("txtBar", "X") })
            form.GetField(name).SetValue(value);
        form.FlattenFields();
        pdfDoc.Close();
        cardService.Database.FileStorage.Upload("$/cardreturn/2025/4711.pdf", file);

        var pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(file, PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.Import);
        Assert.Null(pdf.AcroForm);
        // Joins the first page's content streams, decoded and read as Latin-1. Drawn strings
        // appear there as literals in parentheses, so each value is looked for as (value).
        var content = string.Concat(pdf.Pages[0].Contents.Elements.Select(e => Encoding.Latin1.GetString(((PdfSharpCore.Pdf.PdfDictionary)((PdfReference)e).Value).Stream.UnfilteredValue)));
        foreach (var text in new[] { "(00000001)", "(00042)", "(4711)", "(Erika Muster)" })
            Assert.Contains(text, content);
        // The expected text is formatted with the current culture, the same way the txtValue field
        // was, so the check works with any decimal separator.
        Assert.Contains($"({-12.34m:0.00})", content);
        var stored = new MemoryStream();
        cardService.Database.FileStorage.Download("$/cardreturn/2025/4711.pdf", stored);
        Assert.Equal(File.ReadAllBytes(file), stored.ToArray());
        // The upload is expected to have created Storage.db under the configured Storage path.
        Assert.True(File.Exists(Path.Combine(dir, "Storage", "Storage.db")));
    }
}
