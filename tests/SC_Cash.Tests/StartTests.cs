using System.IO;
using Microsoft.Extensions.Configuration;
using Contracts.Controllers;
using Xunit;

namespace SC_Cash.Tests;

public class StartTests
{
    [Fact]
    public void ControllerTakesItsValuesFromTheConfiguration()
    {
        var file = Path.Combine(DatabaseFixture.RepositoryRoot, "021_SCCashViewModels", "src", "appsettings.json");
        var controller = new Controller(new ConfigurationBuilder().AddJsonFile(file).Build());

        Assert.Equal("0049", controller.CountryCode);
        Assert.Equal(1, controller.Kasse);
        Assert.Equal("Golfanlage", controller.Address.Name);
        Assert.Equal("Storage", controller.DbPath);
        Assert.Null(controller.LicenseKey);
    }
}
