/*
 * Wraps one LiteDB collection per entity type and runs each read and write while holding the
 * semaphore shared through the context, so operations from all repositories run one at a time. The
 * async methods wait on the semaphore asynchronously, Get waits synchronously, and every path
 * releases it in a finally block. Null entities and null or empty inputs return 0 without taking
 * the lock, except for UpdateAsync and UpsertAsync, which throw on null.
 */
using LiteDB;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Repositories
{
    /// <inheritdoc cref="IGenericRepository{T}" />
    public class GenericRespository<T> : IGenericRepository<T> where T : class
    {
        /// <inheritdoc />
        public GenericRespository(LiteDatabase dataContext, SemaphoreSlim dbLock)
        {
            // GetCollection without a name uses a collection named after the entity type.
            this.DbSet = dataContext.GetCollection<T>();
            this.DataContext = dataContext;
            this.DbLock = dbLock ?? throw new ArgumentNullException(nameof(dbLock));
            // This is registered on the global mapper each time any repository is built. Example:
            // a value with offset +02:00 is stored as its clock-time ticks plus Offset 72000000000
            // ticks, and it is read back with the same clock time and offset.
            BsonMapper.Global.RegisterType(//// This serializes DateTimeOffset values
                obj => new BsonDocument { { "DateTime", obj.DateTime.Ticks }, { "Offset", obj.Offset.Ticks } },
                doc => new DateTimeOffset(doc["DateTime"].AsInt64, TimeSpan.FromTicks(doc["Offset"].AsInt64)));
        }

        /// <summary>
        /// Gets the DB lock.
        /// </summary>
        protected SemaphoreSlim DbLock { get; }

        /// <inheritdoc />
        public LiteDatabase DataContext { get; set; }

        /// <inheritdoc />
        public ILiteCollection<T> DbSet { get; private set; }

        /// <inheritdoc />
        public async Task<int> DeleteAll()
        {
            await this.DbLock.WaitAsync().ConfigureAwait(false);
            try
            {
                return this.DbSet.DeleteAll();
            }
            finally
            {
                this.DbLock.Release();
            }
        }

        /// <inheritdoc />
        public async Task<int> DeleteAsync(T entity)
        {
            if (entity != null)
            {
                await this.DbLock.WaitAsync().ConfigureAwait(false); // wait to enter the semaphore

                try
                {
                    // The id comes from the entity mapper, so it follows the Id mapping registered
                    // by the derived repository, such as AppId for entitlements.
                    var id = this.DbSet.EntityMapper.Id.Getter(entity); // get the id value from the entity

                    if (id != null)
                    {
                        // Returns 1 only when a document with that id existed; the finally block
                        // still releases the lock on this early return.
                        if (this.DbSet.Delete(new BsonValue(id)))
                        {
                            return 1;
                        }
                    }
                }
                finally
                {
                    this.DbLock.Release(); // your action has completed. let others go through
                }
            }

            return 0;
        }

        /// <inheritdoc />
        public async Task<int> DeleteAsync(IEnumerable<T> collection)
        {
            var count = 0;

            if (collection != null && collection.Any())
            {
                await this.DbLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    // Null entities are skipped, and the query is lazy, so ids are read and
                    // deleted only while Count runs inside the lock. Example: three entities, one
                    // null and one not stored, give 1.
                    var idList = collection.Where(e => e != null).Select(e => new BsonValue(this.DbSet.EntityMapper.Id.Getter(e)));

                    count += idList.Count(id => this.DbSet.Delete(id));
                }
                finally
                {
                    this.DbLock.Release();
                }
            }

            return count;
        }

        /// <inheritdoc />
        public IQueryable<T> Get()
        {
            try
            {
                this.DbLock.Wait();
                return this.DbSet.FindAll().AsQueryable();
            }
            finally
            {
                this.DbLock.Release();
            }
        }

        /// <inheritdoc />
        public async Task<int> InsertAllAsync(IEnumerable<T> collection)
        {
            if (collection != null && collection.Any())
            {
                await this.DbLock.WaitAsync()
                          .ConfigureAwait(false);
                try
                {
                    // InsertBulk writes in batches of 5000 and returns the number inserted.
                    // Example: 12000 non-null entities go in as batches of 5000, 5000 and 2000,
                    // and the method returns 12000.
                    return this.DbSet.InsertBulk(collection.Where(e => e != null), batchSize: 5000);
                }
                finally
                {
                    this.DbLock.Release();
                }
            }
            else
            {
                return 0;
            }
        }

        /// <inheritdoc />
        public async Task<int> InsertAsync(T entity)
        {
            if (entity != null)
            {
                await this.DbLock.WaitAsync()
                          .ConfigureAwait(false);
                try
                {
                    this.DbSet.Insert(entity);
                    return 1;
                }
                finally
                {
                    this.DbLock.Release();
                }
            }
            else
            {
                return 0;
            }
        }

        /// <inheritdoc />
        public async Task<int> UpdateAllAsync(IEnumerable<T> entities)
        {
            var count = 0;
            // The input is materialized once, reusing it when it is already an array, so the Any
            // check and the loop do not enumerate a lazy sequence twice; null input gives a count
            // of 0.
            var entityList = entities as T[] ?? entities?.ToArray();

            if (entityList != null && entityList.Any())
            {
                await this.DbLock.WaitAsync()
                          .ConfigureAwait(false);
                try
                {
                    // Upsert returns true only for newly inserted documents, but every call
                    // inserts or replaces one document, so each entity is counted.
                    foreach (var entity in entityList)
                    {
                        this.DbSet.Upsert(entity);
                        count++;
                    }
                }
                finally
                {
                    this.DbLock.Release();
                }
            }

            return count;
        }

        /// <inheritdoc />
        public Task<int> UpdateAsync(T entity)
        {
            // Updating an entity whose id is not stored inserts it, because the call goes through
            // Upsert.
            return UpsertAsync(entity);
        }

        /// <inheritdoc />
        public Task<int> UpsertAsync(T entity)
        {
            // The null check sits outside the async method, so the ArgumentNullException is thrown
            // at call time instead of being stored in the returned task.
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            return UpsertAsyncInternal(entity);
        }

        private async Task<int> UpsertAsyncInternal(T entity)
        {
            await this.DbLock.WaitAsync()
                      .ConfigureAwait(false); // wait to enter the semaphore

            try
            {
                // Upsert either inserts a new document or replaces an existing one, so one
                // document is affected either way.
                this.DbSet.Upsert(entity);
            }
            finally
            {
                this.DbLock.Release(); // your action has completed. let others go through
            }

            // Reached only when Upsert did not throw, so callers such as SettingRepository.Set get
            // 1 for every completed call.
            return 1;
        }
    }
}
