using Xunit;
using SR = SettingsModule.Strings.SR;

namespace SC_Cash.Tests;

// The settings screens need WPF views and the header; only the texts their card messages read run here.
public class SettingsTests
{
    [Theory]
    [InlineData("Schreibvorgang abgeschlossen!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 1 und stecken sie als 1. in den Ballautomat!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 2 und stecken sie in den Ballautomat!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 2 und stecken sie als 2. in den Ballautomat!")]
    public void Settings_CardMessagesResolve(string key) => Assert.False(string.IsNullOrEmpty(SR.ResourceManager.GetString(key)));
}
