/*
 * Base repository that wraps one LiteDB async collection per model type and forwards insert,
 * update, upsert, query and delete calls to it. The derived repositories pass the database in and
 * mostly replace the delete methods with filters on their own key fields. The two single-item
 * deletes throw unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LiteDB;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    /// <summary>
    /// Represents lite base repository implementation of <see cref="IGenericRepositoryAsync{T}"/>
    /// </summary>
    /// <typeparam name="T">Work with entites</typeparam>
    public class GenericRepositoryAsync<T> : IGenericRepositoryAsync<T> where T : class
    {
        /// <summary>
        /// See <see cref="LiteDB"/> for more details
        /// </summary>
        public GenericRepositoryAsync(global::LiteDB.Async.ILiteDatabaseAsync db)
        {
            // The collection name is the model's type name, so a WorkflowModel repository works on
            // the "WorkflowModel" collection.
            DbSet = db.GetCollection<T>(typeof(T).Name);
        }

        /// <summary>
        /// Exposed so subclasses can build their own filters on the collection.
        /// </summary>
        public global::LiteDB.Async.ILiteCollectionAsync<T> DbSet { get; set; }

        public Task<int> DeleteAllAsync()
        {
            return DbSet.DeleteAllAsync();
        }

        public virtual Task<int> DeleteAsync(string entityId)
        {
            // Repositories that support delete by id must override this.
            throw new System.NotImplementedException("Delete async entityId");
        }

        public virtual Task<int> DeleteAsync(T entity)
        {
            // Repositories that support delete by entity must override this.
            throw new System.NotImplementedException("Delete async entity");
        }

        public virtual Task<int> DeleteManyAsync(BsonExpression filter)
        {
            // Passes a raw LiteDB filter expression through and returns the number deleted.
            return this.DbSet.DeleteManyAsync(filter);
        }

        public virtual Task<int> DeleteManyAsync(ICollection<T> collection)
        {
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }

        public async Task<IEnumerable<T>> GetAllAsync()
        {
            // Reads the whole collection into a list before returning.
            var result = await DbSet.Query().ToListAsync().ConfigureAwait(false);
            return result;
        }

        public async Task<IEnumerable<T>> GetManyAsync(Expression<Func<T, bool>> filter)
        {
            var result = await DbSet.Query().Where(filter).ToListAsync().ConfigureAwait(false);
            return result;
        }

        public Task<bool> InsertAsync(T entity)
        {
            // Uses upsert, so inserting an entity whose id already exists replaces the stored
            // document instead of failing.
            return DbSet.UpsertAsync(entity);
        }

        public Task<int> InsertManyAsync(IEnumerable<T> collection)
        {
            // Unlike InsertAsync, this is a plain bulk insert, not an upsert.
            return this.DbSet.InsertBulkAsync(collection);
        }

        public Task<bool> UpdateAsync(T entity)
        {
            // Returns false when no document with the entity's id exists.
            return DbSet.UpdateAsync(entity);
        }
        
        public Task<int> UpdateManyAsync(IEnumerable<T> entities)
        {
            return DbSet.UpdateAsync(entities);
        }

        public async Task<bool> UpsertAsync(T entity)
        {
            return await DbSet.UpsertAsync(new[] { entity, }) >= 0;
        }

        public Task<int> UpsertManyAsync(IEnumerable<T> entities)
        {
            // Inserts new documents and replaces existing ones by id.
            return DbSet.UpsertAsync(entities);
        }

    }
}
