/*
 * Sends receipt e-mails through the e-mail service to a local SMTP server process that accepts one
 * login and writes every message it receives as a file into Mail. SmtpFixture starts that server
 * once for the test class and waits until its port accepts connections. Receipt then builds the
 * service's container, stores the till's SMTP settings and writes the invoice PDF, returning the
 * service together with a record to send. The tests check the sent message's sender, recipient,
 * subject and PDF attachment, and that a refused login yields false with no message stored.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Contracts.Controllers;
using Contracts.Services;
using DataLayer;
using DomainClasses.Models;
using EmailService;
using Microsoft.Extensions.Configuration;
using MimeKit;
using MongoDB.Entities;
using Prism.Ioc;
using Prism.Logging;
using Xunit;
using Record = DomainClasses.Models.Record;

namespace SC_Cash.Tests;

/// <summary>Starts the SMTP stand-in (stubs/smtp) on a free loopback port with one login; it stores messages in Folder/mail.</summary>
public sealed class SmtpFixture : IDisposable
{
    private readonly Process server;

    public SmtpFixture()
    {
        server = DatabaseFixture.StartStandIn("smtp", out var port, Mail, "sender@mail.example", "secret");
        Port = port;
        // Tries a TCP connect every 50 ms, up to 100 times; the first success returns, and if none
        // succeeds the constructor still ends normally.
        for (var i = 0; i < 100; i++)
            try { new TcpClient("127.0.0.1", Port).Dispose(); return; } catch (SocketException) { Thread.Sleep(50); }
    }

    public int Port { get; }
    public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;
    public string Mail => Path.Combine(Folder, "mail");

    public void Dispose()
    {
        // Waiting for the process to exit before the folder holding its mail is deleted.
        server.Kill();
        server.WaitForExit();
        Directory.Delete(Folder, true);
    }
}

[Collection("Database")]
public class EmailTests(SmtpFixture smtp) : IClassFixture<SmtpFixture>
{
    // The e-mail service as the program's container builds it, for a till whose settings point the SMTP host at the stand-in
    async Task<(IEmailService, Record)> Receipt(int kasse, params (string, object)[] settings)
    {
        var c = new UnityContainerExtension();
        c.RegisterInstance<ILoggerFacade>(new DebugLogger()).RegisterInstance<IController>(new Controller(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            { ["Kasse"] = $"{kasse}", ["Firma"] = "Golfanlage", ["Email"] = "kasse@localhost", ["ReceiptPath"] = smtp.Folder }).Build()));
        new DataLayerModule().RegisterTypes(c);
        new EmailServiceModule().RegisterTypes(c);
        // The SMTP host and port are appended after the caller's settings, so every till points at
        // the local server.
        foreach (var (key, value) in settings.Append(("SmtpHost", "127.0.0.1")).Append(("SmtpPort", smtp.Port)))
            await new Setting { Key = key, Value = value, CashNumber = kasse }.SaveAsync();
        // The PDF is written to ReceiptPath under the invoice number's name; the first test checks
        // that the attachment holds exactly these bytes.
        await File.WriteAllBytesAsync($"{smtp.Folder}\\R-{kasse}.pdf", Pdf);
        return (c.Resolve<IEmailService>(), new Record { Customer = new Customer("Muster", "Erika") { Email = "erika@example.org" }, InvoiceNumber = new InvoiceNumber { Number = $"R-{kasse}" } });
    }

    static readonly byte[] Pdf = "%PDF-1.4 Rechnung"u8.ToArray();

    [Fact]
    public async Task ReceiptIsMailedWithItsPdf()
    {
        var (service, record) = await Receipt(81, ("SmtpPassword", "secret"));

        Assert.True(await service.SendEmailReceiptAsync(record));

        var mail = MimeMessage.Load(Directory.GetFiles(smtp.Mail).Single());
        Assert.Equal(("\"Golfanlage\" <kasse@localhost>", "\"Erika Muster\" <erika@example.org>", "Ihre Rechnung vom Golfanlage"), (mail.From.ToString(), mail.To.ToString(), mail.Subject));
        var pdf = (MimePart)mail.Attachments.Single();
        using var content = new MemoryStream();
        pdf.Content.DecodeTo(content);
        Assert.Equal("Rechnung.pdf", pdf.FileName);
        Assert.Equal(Pdf, content.ToArray());
    }

    [Fact]
    public async Task RefusedLoginGivesFalse()
    {
        var (service, record) = await Receipt(82); // the default password, which the server refuses
        var stored = Directory.GetFiles(smtp.Mail).Length;

        Assert.False(await service.SendEmailReceiptAsync(record));
        // A refused login must leave the number of stored messages unchanged.
        Assert.Equal(stored, Directory.GetFiles(smtp.Mail).Length);
    }
}
