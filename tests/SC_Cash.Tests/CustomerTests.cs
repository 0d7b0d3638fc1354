using Xunit;

namespace SC_Cash.Tests;

// The customer, blacklist and export screens run only with WPF; the texts they read by key come from the modules' SR.resx
public class CustomerTests
{
    [Fact]
    public void TextsReadByKeyResolve()
    {
        Assert.Equal("Vorgang erfolgreich", BlacklistModule.Strings.SR.ResourceManager.GetString("Vorgang erfolgreich"));
        Assert.Equal("Ungültige KartenNr", CustomerBaseModule.Strings.SR.ResourceManager.GetString("Ungültige KartenNr"));
    }
}
