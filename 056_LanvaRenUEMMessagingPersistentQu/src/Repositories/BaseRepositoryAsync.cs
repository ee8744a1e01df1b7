/*
 * Implements the asynchronous repository on a LiteDB.Async collection named after the entity type,
 * returning the library's tasks directly without awaiting them.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseRepositoryAsync<T> : IBaseRepositoryAsync<T>
        where T : class
    {
        protected BaseRepositoryAsync(LiteDatabaseAsync db)
        {
            Type type = typeof(T);

            // Unlike the synchronous base, no auto-id type is passed here, so the library default
            // applies.
            DbSet = db.GetCollection<T>(type.Name);
        }

        public ILiteCollectionAsync<T> DbSet { get; set; }

        public Task<int> DeleteAllAsync()
        {
            return this.DbSet.DeleteAllAsync();
        }

        public virtual Task<int> DeleteAsync(BsonExpression expr)
        {
            return this.DbSet.DeleteManyAsync(expr);
        }

        public virtual Task<int> DeleteAsync(ICollection<T> collection)
        {
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }

        public Task<IEnumerable<T>> GetAsync()
        {
            // Completes with every document in the collection, since no filter is applied.
            return this.DbSet.Query().ToEnumerableAsync();
        }

        public Task<BsonValue> InsertAsync(T entity)
        {
            return this.DbSet.InsertAsync(entity);
        }

        public Task<bool> UpdateAsync(T entity)
        {
            return this.DbSet.UpdateAsync(entity);
        }

        public Task<int> InsertAllAsync(IEnumerable<T> collection)
        {
            // Inserts in batches of 5000, so 12000 entities go in as batches of 5000, 5000 and
            // 2000.
            return this.DbSet.InsertBulkAsync(collection, 5000);
        }

        public Task<bool> UpsertAsync(T entity)
        {
            return this.DbSet.UpsertAsync(entity);
        }

        public Task<int> UpsertAsync(ICollection<T> entities)
        {
            // Completes with the number of documents LiteDB reports as newly inserted by the
            // upsert.
            return this.DbSet.UpsertAsync(entities);
        }
    }
}
