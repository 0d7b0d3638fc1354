/*
 * Gives access to BelegeExtended documents in MongoDB. It offers LINQ queries over the collection,
 * save and delete calls that are not awaited, and a lookup of the receipt with the highest Nummer.
 */
using MongoDB.Driver;
using Contracts.Repositories;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DomainClasses.Models;
using MongoDB.Entities;
using System;

namespace DataLayer.Repositories
{
    public class BelegeExtendedRepository : IBelegeExtendedRepository
    {

        private readonly IMongoCollection<BelegeExtended> collection;
        public BelegeExtendedRepository()
        {
            collection = DB.Collection<BelegeExtended>();
        }

        public IMongoCollection<BelegeExtended> GetCollection() => collection;

        public IQueryable<BelegeExtended> FindAll()
        {
            return collection.AsQueryable();
        }
        public IQueryable<BelegeExtended> FindByCondition(Expression<Func<BelegeExtended, bool>> expression)
        {
            return collection.AsQueryable().Where(expression);
        }
        /// <summary>
        /// These async void methods return as soon as the save or delete starts, so callers cannot
        /// await them; Update calls the same SaveAsync as Insert.
        /// </summary>
        public async void Insert(BelegeExtended entity) => await entity.SaveAsync();
        public async void Update(BelegeExtended entity) => await entity.SaveAsync();
        public async void Delete(BelegeExtended entity) => await entity.DeleteAsync();
        public async Task<string> GetLastBelegFileName()
        {
            // Sorts by Nummer descending and takes the first, so for Nummer 7, 12 and 9 it returns
            // the Beleg of 12; an empty collection gives null.
            var last = await DB.Find<BelegeExtended>().Sort(t => t.Descending(u => u.Nummer)).ExecuteFirstAsync();
            if (last != null)
                return last.Beleg;
            return null;
        }

        
    }
}
