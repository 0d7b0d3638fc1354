/*
 * Plain MongoDB.Entities repository for Translations. It runs LINQ queries over the collection
 * fetched once at construction and hands writes to each entity's SaveAsync or DeleteAsync.
 */
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Driver;
using MongoDB.Entities;
using MongoDB.Driver.Linq;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DataLayer.Repositories;

public class TranslationRepository : ITranslationRepository
{
    private readonly IMongoCollection<Translations> collection;

    public TranslationRepository()
    {
        collection = DB.Collection<Translations>();
    }

    public IMongoCollection<Translations> GetCollection() => collection;

    public IQueryable<Translations> FindAll()
    {
        return collection.AsQueryable();
    }

    /// <summary>
    /// The query is deferred, and the driver translates the expression only when the result is
    /// enumerated.
    /// </summary>
    public IQueryable<Translations> FindByCondition(Expression<Func<Translations, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    public async void Insert(Translations entity)
    {
        await entity.SaveAsync();
    }

    /// <summary>
    /// Identical to Insert, since both rely on SaveAsync.
    /// </summary>
    public async void Update(Translations entity)
    {
        await entity.SaveAsync();
    }

    public async void Delete(Translations entity)
    {
        await entity.DeleteAsync();
    }
}
