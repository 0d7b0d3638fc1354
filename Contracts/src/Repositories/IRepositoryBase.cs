/*
 * Generic MongoDB-driver repository contract: raw collection access, IQueryable queries with an
 * expression filter, and synchronous insert, update and delete of single entities.
 */
using MongoDB.Driver;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Contracts.Repositories
{
    public interface IRepositoryBase<T>
    {
        IMongoCollection<T> GetCollection();
        IQueryable<T> FindAll();
        IQueryable<T> FindByCondition(Expression<Func<T, bool>> expression);
        void Insert(T entity);
        void Update(T entity);
        void Delete(T entity);
    }
}
