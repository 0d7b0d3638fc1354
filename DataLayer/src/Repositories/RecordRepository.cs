/*
 * Persists Record documents and the Data documents derived from them, and issues invoice numbers.
 * Reads are LINQ queries over the Record collection. InsertRecord first saves the Record, then
 * saves a Data copy that points back to it through AutomaticCharging and is stamped with the
 * controller's Kasse value.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Driver;
using MongoDB.Entities;
using System;
using System.Linq;
using System.Linq.Expressions;
using MongoDB.Driver.Linq;
using System.Threading.Tasks;

namespace DataLayer.Repositories;

public class RecordRepository : IRecordRepository
{
    private readonly IController appController;
    private readonly IMongoCollection<Record> collection;
    private IMongoCollection<Data> dataCollection;
    public RecordRepository(IController appController)
    {
        this.appController = appController;
        collection = DB.Collection<Record>();
        dataCollection = DB.Collection<Data>();
    }
    public IMongoCollection<Record> GetCollection() => collection;


    public IQueryable<Record> FindAll()
    {
        return collection.AsQueryable();
    }

    public IQueryable<Record> FindByCondition(Expression<Func<Record, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    public async void Insert(Record entity)
    {
        await entity.SaveAsync();
    }
    public async void Update(Record entity)
    {
        await entity.SaveAsync();
    }
    public async void Delete(Record entity)
    {
        await entity.DeleteAsync();
    }

    /// <summary>
    /// Returns every Record whose IsAbo flag is set, run as one query.
    /// </summary>
    public Record[] GetAbos()
    {
        return FindByCondition(t=>t.IsAbo).ToArray();
    }

    /// <summary>
    /// Sorts by BookingDate and returns the newest record for the card, or null when the card has
    /// none.
    /// </summary>
    public Record GetLastRecord(string cardNumber)
    {
        return FindByCondition(t => t.CardNumber == cardNumber).OrderByDescending(t=>t.BookingDate).FirstOrDefault();
    }

    /// <summary>
    /// CardNumber is parsed to int only after the Record is saved, so a non-numeric card number
    /// leaves the Record stored without its Data. Both bonus fields start at zero rather than being
    /// copied.
    /// </summary>
    public async void InsertRecord(Record r)
    {
        await r.SaveAsync();
        var data = new Data()
        {
            OldBonus = 0.00M,
            CurrentBonus = 0.00M,
            BookingDate = r.BookingDate,
            BookingValue = r.BookingValue,
            CardIdentifier = r.CardIdentifier,
            CardNumber = int.Parse(r.CardNumber),
            CostType = r.CostType,
            DataType = r.DataType,
            DiscountIdx = r.DiscountIdx,
            DiscountInPercent = r.DiscountInPercent,
            FirstName = r.FirstName,
            LastName = r.LastName,
            Customer = r.Customer,
            AutomaticCharging = r,
            PaymentValue = r.PaymentValue,
            User = r.User,
            CashNumber = appController.Kasse,
        };
        await data.SaveAsync();
        

    }

    /// <summary>
    /// Saves twice. The first save assigns the ID. The Number then places that ID after today's
    /// date in yyyy-MM-dd form and an R marker, and the second save stores that Number.
    /// </summary>
    public async Task<InvoiceNumber> CreateInvoiceNumber()
    {
        var invCollect = DB.Collection<InvoiceNumber>();
        var inv = new InvoiceNumber
        {
            Created = DateTime.Now
        };
        await inv.SaveAsync();
        inv.Number = $"{DateTime.Today:yyyy-MM-dd-}R-{inv.ID:00000}";
       await inv.SaveAsync();
        return inv;
    }
}
