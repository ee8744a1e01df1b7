/*
 * Declares the asynchronous repository operations in LiteDB terms: deletes take a BsonExpression
 * or a collection, a single insert yields the new document id as a BsonValue, and updates and
 * upserts report a bool or a count.
 */
#nullable disable
using System.Collections.Generic;
using System.Threading.Tasks;
using LiteDB;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    public interface IBaseRepositoryAsync<T> where T : class
    {
        Task<int> DeleteAllAsync();

        Task<int> DeleteAsync(BsonExpression expr);

        Task<int> DeleteAsync(ICollection<T> collection);

        Task<IEnumerable<T>> GetAsync();

        Task<BsonValue> InsertAsync(T entity);

        Task<int> InsertAllAsync(IEnumerable<T> collection);

        Task<bool> UpdateAsync(T entity);

        Task<bool> UpsertAsync(T entity);

        Task<int> UpsertAsync(ICollection<T> entities);
    }
}
