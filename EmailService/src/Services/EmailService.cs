/*
 * Builds and sends an invoice email with the invoice PDF attached. The sender address, body
 * template and SMTP settings come from the setting repository, each with a fallback value, while
 * the receipt folder and fallback address come from the app controller. The PDF is read from disk
 * by invoice number, then the message goes out over a new SMTP connection. A successful send is
 * logged and returns true; a failure while connecting, authenticating or sending is logged and
 * returns false.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using MailKit.Net.Smtp;
using MimeKit;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ILogger = Prism.Logging.ILoggerFacade;
namespace EmailService.Services;

public class EmailService : IEmailService
{
    private readonly ISettingRepository settingRepository;
    private readonly IController appController;
    private readonly ILogger logger;
    public EmailService(ISettingRepository settingRepository, IController appController, ILogger loggerFacade)
    {
        this.settingRepository = settingRepository;
        this.appController = appController;
        this.logger = loggerFacade;
    }

    public async Task<bool> SendEmailReceiptAsync(Record record)
    {
        var message = new MimeMessage();
        // Looks up the sender address under the key "Address", passing the controller's address as
        // the fallback value.
        var address = await settingRepository
            .GetKey<Address>(nameof(Address), appController.Address);
        message.From.Add(new MailboxAddress(address.Name, address.Email));
        message.To.Add(new MailboxAddress(record.Customer.Name, record.Customer.Email));
        message.Subject = $"Ihre Rechnung vom {address.Name}";
        var builder = new BodyBuilder
        {
            TextBody = ProcessEmailText(await settingRepository
            .GetKey<string>("TemplateEmailText",
            $"Ihre Rechnung wurde eben verschickt." +
            "\n\nMit freundlichen Grüßen" +
            $"\nIhr Team vom {address.Name}"))
        };

        // Reads the PDF named after the invoice number from the receipt folder, e.g. number 1042
        // gives ReceiptPath\1042.pdf; this read sits before the try, so a missing file throws to
        // the caller instead of returning false.
        var fileBytes = await File.ReadAllBytesAsync(
            $"{appController.ReceiptPath}\\{record.InvoiceNumber.Number}.pdf")
            .ConfigureAwait(false);
        builder.Attachments.Add("Rechnung.pdf", fileBytes,
                   new ContentType("application", "pdf"));
        message.Body = builder.ToMessageBody();
        try
        {
            // A fresh client is created per send and disposed at scope end; the callback accepts
            // the server certificate only when validation reported no SSL policy errors.
            using var client = new SmtpClient
            {
                ServerCertificateValidationCallback =
                     (s, c, h, e) => e == SslPolicyErrors.None
            };
            await client.ConnectAsync(await settingRepository.GetKey<string>("SmtpHost", "mail.example"), await settingRepository.GetKey<int>("SmtpPort", 25), false).ConfigureAwait(false);
            await client.AuthenticateAsync(await settingRepository.GetKey<string>("SmtpUser", "sender@mail.example"), await settingRepository.GetKey<string>("SmtpPassword", "<password>")).ConfigureAwait(false);
            await client.SendAsync(message).ConfigureAwait(false);
            await client.DisconnectAsync(true).ConfigureAwait(false);
            logger?.Log($"Email an {record.Customer.Name} mit Rechnung " +
                $"{record.InvoiceNumber.Number} wurde gesendet.", Prism.Logging.Category.Info, Prism.Logging.Priority.None);
            return true;
        }
        catch (AggregateException aggEx)
        {
            // Logs the aggregate message first and then each inner exception's message, because
            // the outer message alone may not show the individual causes.
            logger?.Log(aggEx.Message, Prism.Logging.Category.Exception, Prism.Logging.Priority.None);
            foreach (var ex in aggEx.InnerExceptions)
                logger?.Log(ex.Message, Prism.Logging.Category.Exception, Prism.Logging.Priority.None);
            return false;
        }
        catch (Exception ex)
        {
            logger?.Log(ex.Message, Prism.Logging.Category.Exception, Prism.Logging.Priority.None);
            return false;
        }
    }
    /// <summary>
    /// Returns the template unchanged, so the stored text goes into the body as it is.
    /// </summary>
    private string ProcessEmailText(string template)
    {
        return template;
    }
}
