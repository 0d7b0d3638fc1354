/*
 * Reads the blacklisted cards collection in MongoDB through LINQ queries and writes to it with
 * calls that are not awaited. It also stores DebugMessage documents, which SaveAsync writes to
 * their own collection.
 */
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using MongoDB.Driver;
using MongoDB.Entities;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DataLayer.Repositories
{
    public class BlacklistCardRepository : IBlacklistCardRepository
    {
        private readonly IMongoCollection<BlacklistCard> collection;

        public BlacklistCardRepository()
        {
            collection = DB.Collection<BlacklistCard>();
        }

        public IQueryable<BlacklistCard> FindAll()
        {
            return collection.AsQueryable();
        }

        public IQueryable<BlacklistCard> FindByCondition(Expression<Func<BlacklistCard, bool>> expression)
        {
            return collection.AsQueryable().Where(expression);
        }

        /// <summary>
        /// These are async void, so they return before the write finishes and callers cannot await
        /// them.
        /// </summary>
        public async void Insert(BlacklistCard entity) => await entity.SaveAsync();
        public async void Update(BlacklistCard entity) => await entity.SaveAsync();
        public async void Delete(BlacklistCard entity) => await entity.DeleteAsync();

        public void SaveDebug(DebugMessage debugMessage)
        {
            // The returned task is dropped, so SaveDebug returns before the message is written.
            debugMessage.SaveAsync();
        }
        public async Task<BlacklistCard> FindById(string id)
        {
            // Matches on the document ID and gives null when no blacklist entry has that ID.
            return await DB.Find<BlacklistCard>().MatchID(id).ExecuteSingleAsync();
        }

        /// <summary>
        /// Returns the same handle the queries use, fetched once in the constructor.
        /// </summary>
        public IMongoCollection<BlacklistCard> GetCollection()
        {
            return collection;
        }
    }
}
