/*
 * Checks that Controller reads its values from the program's appsettings.json, and that
 * InitDatabaseAsync connects the default MongoDB.Entities database from that file's Database
 * section with the test database's port, by saving a DebugMessage and reading it back.
 */
using System.IO;
using Microsoft.Extensions.Configuration;
using Contracts.Controllers;
using Contracts.Services;
using MongoDB.Entities;
using Xunit;

namespace SC_Cash.Tests;

/// <summary>
/// xUnit passes the collection's shared DatabaseFixture to the primary constructor.
/// </summary>
[Collection("Database")]
public class StartTests(DatabaseFixture database)
{
    static readonly string File = Path.Combine(DatabaseFixture.RepositoryRoot, "SC_Cash", "src", "appsettings.json");

    [Fact]
    public void ControllerTakesItsValuesFromTheConfiguration()
    {
        var controller = new Controller(new ConfigurationBuilder().AddJsonFile(File).Build());

        Assert.Equal("0049", controller.CountryCode);
        Assert.Equal(1, controller.Kasse);
        Assert.Equal("Golfanlage", controller.Address.Name);
        Assert.Equal("Storage", controller.DbPath);
        // The file gives no licence key, so the property stays null.
        Assert.Null(controller.LicenseKey);
    }

    // As App.RegisterTypes: the "Database" section of appsettings.json (here with the stand-in's port)
    [Fact]
    public async Task StartInitialisesTheDatabaseFromTheConfiguration()
    {
        var configuration = new ConfigurationBuilder().AddJsonFile(File)
            .AddInMemoryCollection(new Dictionary<string, string> { ["Database:Port"] = database.Port.ToString() }).Build();
        await Controller.InitDatabaseAsync(configuration);

        var message = new DebugMessage { Message = "start", Kasse = 5021 };
        await DB.Default.SaveAsync(message);
        // SaveAsync assigns the ID, so looking it up finds exactly the saved message.
        Assert.Equal("start", (await DB.Find<DebugMessage>().MatchID(message.ID).ExecuteSingleAsync()).Message);
    }
}
