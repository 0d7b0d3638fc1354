/*
 * Copies the settings the program reads into plain properties once, in the constructor, so later
 * changes to the configuration do not reach them. Text settings missing from the configuration
 * come out null, while numeric ones go through Number and fall back to a default.
 * InitDatabaseAsync is static, so App connects the database before it builds the Controller.
 * MainContext and TerminalService stay null until MainWindow and App set them.
 */
using System.Reflection;
using System.Windows;
using Contracts.Contents;
using Contracts.Enums;
using Contracts.Services;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using MongoDB.Entities;

namespace Contracts.Controllers;

/// <summary>
/// The application-wide state, its values taken from the configuration (appsettings.json).
/// </summary>
public class Controller : IController
{
    public Controller(IConfigurationRoot configurationRoot)
    {
        // This must come first because Number reads this property, not the argument. Calling
        // Number any earlier would throw NullReferenceException.
        ConfigurationRoot = configurationRoot;
        CountryCode = configurationRoot[ConfigNames.CountryCode];
        // A missing or non-numeric value, such as "two", gives Kasse 1.
        Kasse = Number(ConfigNames.Kasse, 1);
        Address = new Address
        {
            Company1 = configurationRoot[ConfigNames.Firma],
            Street = configurationRoot[ConfigNames.Strasse],
            City = configurationRoot[ConfigNames.Stadt],
            Country = configurationRoot[ConfigNames.Land],
            Email = configurationRoot[ConfigNames.Email],
            Iban = configurationRoot[nameof(Address.Iban)],
            Bic = configurationRoot[nameof(Address.Bic)]
        };
        ReceiptPath = configurationRoot[nameof(ReceiptPath)];
        // The colon reads Storage inside the ConnectionStrings section.
        DbPath = configurationRoot["ConnectionStrings:Storage"];
        Baudrate = Number(ConfigNames.Baudrate, 9600);
        TimeMs = Number(ConfigNames.TimeMs, 0);
        MaxDelayMs = Number(ConfigNames.MaxDelayMs, 0);
        // This is null when the assembly name carries no version.
        SoftwareVersion = typeof(Controller).Assembly.GetName().Version?.ToString();
    }

    /// <summary>The start's database: section "Database" (Name, Host, Port), defaults SC_Cash on 127.0.0.1:27017.</summary>
    public static Task InitDatabaseAsync(IConfigurationRoot configuration) =>
        DB.InitAsync(configuration["Database:Name"] ?? "SC_Cash", configuration["Database:Host"] ?? "127.0.0.1",
            int.TryParse(configuration["Database:Port"], out var port) ? port : 27017);

    private int Number(string key, int defaultValue) => int.TryParse(ConfigurationRoot[key], out var value) ? value : defaultValue;

    public IConfigurationRoot ConfigurationRoot { get; set; }
    public string CountryCode { get; set; }
    public string LicenseKey { get; set; }
    public int Key { get; }
    public string SoftwareVersion { get; set; }
    public Thread MainThread { get; set; }
    public Window MainContext { get; set; }
    public ICardEvents ActiveViewModel { get; set; }
    public ITerminalService TerminalService { get; set; }
    public string ReceiptPath { get; set; }
    public Address Address { get; set; }
    public int Kasse { get; set; }
    public string DbPath { get; set; }
    public int Baudrate { get; set; }
    public int TimeMs { get; set; }
    public int MaxDelayMs { get; set; }
}
