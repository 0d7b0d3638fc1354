/*
 * Checks that the card-writing messages exist in the settings module's resources, and that saving
 * the online reader screen writes no setting while a price cannot be parsed but writes all of them
 * once every price can. The screen is created with its constructor skipped, receives only its
 * setting repository by reflection, and its private save method is called by reflection.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Contracts.Repositories;
using Contracts.Services;
using MongoDB.Driver;
using SettingsModule.ViewModels;
using Xunit;
using SR = SettingsModule.Strings.SR;

namespace SC_Cash.Tests;

// The settings screens need WPF views and the header; only the texts their card messages read and the online
// reader's save, on a screen made without its header, run here.
public class SettingsTests
{
    /// <summary>
    /// Each message text is itself the resource key, and a key passes only if the lookup gives a
    /// non-empty string.
    /// </summary>
    [Theory]
    [InlineData("Schreibvorgang abgeschlossen!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 1 und stecken sie als 1. in den Ballautomat!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 2 und stecken sie in den Ballautomat!")]
    [InlineData("Nummern wurden geschrieben. Bitte markieren Sie die Karte als Nummer 2 und stecken sie als 2. in den Ballautomat!")]
    public void Settings_CardMessagesResolve(string key) => Assert.False(string.IsNullOrEmpty(SR.ResourceManager.GetString(key)));

    // Records the keys a screen writes
    class Settings : ISettingRepository
    {
        public List<string> Keys = [];
        public void SetKey<T>(string key, T value) => Keys.Add(key);
        /// <summary>
        /// Every member except SetKey throws, so a save that tried to read or query settings would
        /// fail the test.
        /// </summary>
        public Task<T> GetKey<T>(string key, object defaultValue = null) => throw new NotImplementedException();
        public IMongoCollection<Setting> GetCollection() => throw new NotImplementedException();
        public IQueryable<Setting> FindAll() => throw new NotImplementedException();
        public IQueryable<Setting> FindByCondition(Expression<Func<Setting, bool>> expression) => throw new NotImplementedException();
        public void Insert(Setting entity) => throw new NotImplementedException();
        public void Update(Setting entity) => throw new NotImplementedException();
        public void Delete(Setting entity) => throw new NotImplementedException();
    }

    [Fact]
    public async Task OnlineReader_APriceThatIsNoNumberWritesNoSetting()
    {
        // Skipping the constructor leaves every field at its default, so the save must work with
        // only the repository set below.
        var vm = (WLanViewModel)RuntimeHelpers.GetUninitializedObject(typeof(WLanViewModel));
        var settings = new Settings();
        typeof(WLanViewModel).GetField("settingRepository", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, settings);
        // The method is looked up and invoked again on each call, and the returned Task is awaited
        // so the exception surfaces from the task.
        Task Save() => (Task)typeof(WLanViewModel).GetMethod("SaveCommandAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
        (vm.LanServerActive, vm.FullGuestValue, vm.ReducedGuestValue, vm.ProValue, vm.ClubMemberValue) = (true, "12", "8", "", "5");
        // An empty string and a word both fail to parse as a number.
        foreach (var price in new[] { "", "zehn" })
        {
            vm.ProValue = price;
            await Assert.ThrowsAsync<FormatException>(Save);
            // Nothing is recorded after either failure, so no key is written before the bad price
            // is reached.
            Assert.Empty(settings.Keys);
        }
        vm.ProValue = "10";
        await Save();
        // With every price valid the save writes nine keys; only their count is checked, not their
        // names.
        Assert.Equal(9, settings.Keys.Count);
    }
}
