/*
 * Keeps key/value settings in MongoDB. Each setting is scoped to the current register by storing
 * appController.Kasse as CashNumber, except the "Language" key, which is stored with a null
 * CashNumber and shared by all registers. SetKey writes one key at a time through a static
 * semaphore. Each write first logs a debug entry, either through a registered IDebugServices or as
 * a DebugMessage document. GetKey reads with the same scope rules.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.Services;
using MongoDB.Driver;
using MongoDB.Entities;
using MongoDB.Driver.Linq;
using Prism.Ioc;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DataLayer.Repositories;

public class SettingRepository : ISettingRepository
{
    private readonly IController appController;
    private IDebugServices debugService;

    public SettingRepository(IController appController)
    {
        this.appController = appController;
        collection = DB.Collection<Setting>();
    }

    public IMongoCollection<Setting> GetCollection() => collection;
    readonly IMongoCollection<Setting> collection;

    public IQueryable<Setting> FindAll()
    {
        return collection.AsQueryable();
    }

    public IQueryable<Setting> FindByCondition(Expression<Func<Setting, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    public async void Insert(Setting entity)
    {
        await entity.SaveAsync();
    }

    public async void Update(Setting entity) => await entity.SaveAsync();
    public async void Delete(Setting entity) => await entity.DeleteAsync();

    public async void SetKey<T>(string key, T value)
    {
        // One save at a time, in the order of the calls: two overlapping first saves would each insert the key
        await OneSaveAtATime.WaitAsync();
        // Releasing in finally keeps a failed save from blocking every later SetKey.
        try { await SaveKey(key, value); }
        finally { OneSaveAtATime.Release(); }
    }

    /// <summary>
    /// Static, so its single slot is shared by all SettingRepository instances.
    /// </summary>
    private static readonly SemaphoreSlim OneSaveAtATime = new(1, 1);

    private async Task SaveKey<T>(string key, T value)
    {
        // The debug entry is written before the save, so it exists even when the save fails.
        await SetKeyDebug<T>(key, value);
        int? nodeId = appController.Kasse;
        if (key == "Language")
        {
            nodeId = null;
        }
        // With Kasse 3, "Theme" matches only the document with CashNumber 3, while "Language"
        // matches the one with a null CashNumber on any register.
        var keyObj = await DB.Find<Setting>().Match(t => t.Key == key && t.CashNumber == nodeId).ExecuteSingleAsync();
        if (keyObj == null)
        {
            var s = new Setting
            {
                Key = key,
                Value = value,
                CashNumber = nodeId
            };
            await s.SaveAsync();
            return;
        }
        keyObj.Value = value;
        await keyObj.SaveAsync();
    }
   private async Task SetKeyDebug<T>(string key, T value)
    {
        // debugService is replaced on each call with whatever the container resolves.
        var containerProvider = ContainerLocator.Current as IContainerProvider;
        if (containerProvider.IsRegistered<IDebugServices>())
        {
            debugService = containerProvider.Resolve<IDebugServices>();
            debugService.SetDebug($"{key}: {value}", value);
        }
        else
        {
            var dm = new DebugMessage()
            {
                Kasse = appController.Kasse,
                MessageDetails = value,
                Message = $"{key}: {value}",
                Date = DateTime.Now
            };
            await dm.SaveAsync();
        }

    }

    /// <summary>
    /// Reads a setting using the same per-register scope as SetKey, where "Language" is shared.
    /// When nothing is stored and a default is given, the default is returned. Any exception during
    /// the lookup or the cast also falls back to defaultValue, or to default(T) when none is given.
    /// </summary>
    public async Task<T> GetKey<T>(string key, object defaultValue = null)
    {
        int? nodeId = appController.Kasse;
        if (key == "Language")
        {
            nodeId = null;
        }
        try
        {
            var keyObj = await DB.Find<Setting>().Match(t => t.Key == key && t.CashNumber == nodeId).ExecuteSingleAsync();
            if (defaultValue is not null && keyObj is null)
            {
                return (T)defaultValue;
            }
            // With no default, a missing key casts null to T. For a value type such as int that
            // cast throws, and the catch returns default(T), so GetKey<int> gives 0. A stored
            // value of a different type also lands in the catch.
            return (T)keyObj?.Value;
        }
        catch (Exception)
        {

            return (T)(defaultValue ?? default(T));
        }

    }
}
