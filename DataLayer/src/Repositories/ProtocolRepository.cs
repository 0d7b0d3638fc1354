/*
 * Stores Protocol documents through MongoDB.Entities and hands out data card numbers. Queries run
 * as LINQ over the collection fetched once in the constructor, and writes go through the entity's
 * own SaveAsync or DeleteAsync. GetNextDataCardNumber keeps one running counter per license key,
 * in the Number field of the Protocol whose Acceptance equals that key.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Driver;
using MongoDB.Entities;
using MongoDB.Driver.Linq;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace DataLayer.Repositories;

public class ProtocolRepository : IProtocolRepository
{
    private readonly IController appController;
    private readonly IMongoCollection<Protocol> collection;

    public ProtocolRepository(IController appController)
    {
        this.appController = appController;
        collection = DB.Collection<Protocol>();
    }

    public IMongoCollection<Protocol> GetCollection() => collection;

    public IQueryable<Protocol> FindAll()
    {
        return collection.AsQueryable();
    }

    public IQueryable<Protocol> FindByCondition(Expression<Func<Protocol, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    /// <summary>
    /// Insert and Update both call SaveAsync, so they behave alike.
    /// </summary>
    public async void Insert(Protocol entity)
    {
        await entity.SaveAsync();
    }

    public async void Update(Protocol entity)
    {
        await entity.SaveAsync();
    }

    public async void Delete(Protocol entity)
    {
        await entity.DeleteAsync();
    }

    /// <summary>
    /// Increments the counter, saves it and returns it. A stored Number of 10000005 becomes
    /// 10000006, and that value is returned. A null Number starts at 10000001. An unknown key gets
    /// a new Protocol with zero prices and Number 10000001. Each path sets IsDataCard.
    /// </summary>
    public async Task<long> GetNextDataCardNumber(string licenseKey)
    {
        var p = FindByCondition(em => em.Acceptance == licenseKey).FirstOrDefault();
        if(p != null)
        {
            var inr = p.Number;
            if(inr != null)
            {
                inr++;
                p.Number = inr;
                p.IsDataCard = true;
                await p.SaveAsync();
            }
            else
            {
                p.IsDataCard = true;
                inr = 10000001L;
                p.Number = inr;
                await p.SaveAsync();
            }
            return inr.Value;
        }

        p = new Protocol()
        {
            Number = 10000001,
            Price1 = 0.00M,
            Price2 = 0.00M,
            Price3 = 0.00M,
            Price4 = 0.00M,
            Acceptance = licenseKey,
            IsDataCard = true
        };
        await p.SaveAsync();
        return p.Number.Value;

    }
}
