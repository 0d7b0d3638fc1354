/*
 * Reads and writes card payment records in MongoDB through the MongoDB.Entities static DB and its
 * cached collection handle, and issues sequential receipt numbers. The CRUD members hand out
 * queryables or save and delete single entities. The aggregation members turn string card numbers
 * into integers, filter the records by card, and return a payment total with a record count, or a
 * bonus total.
 */
using Contracts.Repositories;
using DomainClasses.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Entities;
using System.Linq.Expressions;
using MongoDB.Driver;
using System.Threading.Tasks;

namespace DataLayer.Repositories;

public class DataRepository : IDataRepository
{
    private readonly IMongoCollection<Data> collection;

    /// <summary>
    /// The collection handle comes from the static DB, so MongoDB.Entities must already be
    /// initialised when the repository is built.
    /// </summary>
    public DataRepository()
    {
        collection = DB.Collection<Data>();
    }

    // CRUD
    public IQueryable<Data> FindAll()
    {
        return collection.AsQueryable();
    }

    /// <summary>
    /// The query is deferred: the driver turns the expression into a server filter only when the
    /// result is enumerated.
    /// </summary>
    public IQueryable<Data> FindByCondition(Expression<Func<Data, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    /// <summary>
    /// Insert and Update both call SaveAsync, which inserts an entity that has no ID and replaces
    /// one that does.
    /// </summary>
    public async void Insert(Data entity)
    {
        await entity.SaveAsync();
    }

    public async void Update(Data entity)
    {
        await entity.SaveAsync();
    }

    public async void Delete(Data entity)
    {
        await entity.DeleteAsync();
    }

    public async Task<Data> FindById(string id)
    {
        return await DB.Find<Data>()
              .MatchID(id)
              .ExecuteSingleAsync();
    }

    public IMongoCollection<Data> GetCollection()
    {
        return collection;
    }

    // Aggregation

    public async Task<(decimal, int)> GetUmsatz(List<string> cards)
    {
        // A card string that is not a valid int makes int.Parse throw before any query runs.
        var cardNumbers = cards.Select(card => int.Parse(card)).ToArray();

        decimal resultValue = 0.00m;
        int resultValuesCount = 0;

        try
        {
            // Payments are summed per card on the server and the per-card sums are added here; if
            // this pipeline throws, the total stays 0.00 and the count below still runs.
            var valuesResult = await DB.Collection<Data>().Aggregate()
            .Match(t => cardNumbers.Contains(t.CardNumber))
            .Group(t => t.CardNumber, g => new { Result = g.Sum(x => x.PaymentValue.Value) })
            .ToListAsync();

            resultValue += valuesResult.Sum(t => t.Result);

        }
        catch (Exception e)
        {

        }

        // Each ID forms its own group, so the number of groups equals the number of matching
        // records.
        var countResult = await DB.Collection<Data>().Aggregate()
        .Match(t => cardNumbers.Contains(t.CardNumber))
        .Group(t => t.ID, g => new { Result = g.Count() })
        .ToListAsync();

        resultValuesCount += countResult.Count();

        return (resultValue, resultValuesCount);
    }

    public async Task<(decimal, int)> GetUmsatzVorjahr(List<string> cards)
    {
        var cardNumbers = cards.Select(card => int.Parse(card)).ToArray();
        // The year comes from the local clock, so a run in 2025 keeps only bookings dated in 2024.
        var previousYear = DateTime.Today.Year-1;

        decimal resultValue = 0.00m;
        int resultValuesCount = 0;

        try
        {
            var valuesResult = await DB.Collection<Data>().Aggregate()
            .Match(t => cardNumbers.Contains(t.CardNumber) && t.BookingDate.Year == previousYear)
            .Group(t => t.CardNumber, g => new { Result = g.Sum(x => x.PaymentValue.Value) })
            .ToListAsync();

            resultValue += valuesResult.Sum(t => t.Result);

        }
        catch (Exception e)
        {

        }

        var countResult = await DB.Collection<Data>().Aggregate()
        .Match(t => cardNumbers.Contains(t.CardNumber) && t.BookingDate.Year == previousYear)
        .Group(t => t.ID, g => new { Result = g.Count() })
        .ToListAsync();

        resultValuesCount += countResult.Count();

        return (resultValue, resultValuesCount);
    }

    public async Task<ReceiptNumber> CreateReceiptNumber()
    {
        var invCollect = DB.Collection<ReceiptNumber>();
        var inv = new ReceiptNumber() { Created = DateTime.Now };
        // The number combines today's date with the entity ID, which the first SaveAsync assigns.
        await inv.SaveAsync();
        inv.Number = $"{DateTime.Today:yyyy-MM-dd-}B-{inv.ID:00000}";

        await inv.SaveAsync();

        return inv;
    }

    public async Task<decimal?> GetCurrentBonus(string cardNumber)
    {
        var card = int.Parse(cardNumber);

        var dataResult = await DB.Collection<Data>().Aggregate()
                .Match(t => t.CardNumber == card)
                .Group(t => t.CardNumber, g => new { Result = g.Sum(x => x.BonusAmount) })
                .ToListAsync();

        // No matching records give an empty list, whose sum is 0.
        return dataResult.Sum(t => t.Result);
    }
}
