/*
 * Implements the synchronous repository on a LiteDB collection named after the entity type,
 * delegating each call and turning results into counts.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LiteDB;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseRepository<T> : IBaseRepository<T>
        where T : class
    {
        protected BaseRepository(LiteDatabase db)
        {
            Type type = typeof(T);

            // Using the simple type name keeps Message and SubscriberOffset in separate
            // collections, and documents without an id get an ObjectId.
            DbSet = db.GetCollection<T>(type.Name, BsonAutoId.ObjectId);
        }

        public ILiteCollection<T> DbSet { get; set; }

        public virtual int DeleteAll()
        {
            return this.DbSet.DeleteAll();
        }

        public virtual int Delete(string entityId)
        {
            return this.DbSet.Delete(entityId) == true ? 1 : 0;
        }

        public virtual int Delete(T entity)
        {
            return this.DbSet.DeleteMany(e => e == entity);
        }

        public virtual int Delete(ICollection<T> collection)
        {
            return this.DbSet.DeleteMany(e => collection.Contains(e));
        }

        public IQueryable<T> Get()
        {
            // Every document is read into memory first, so LINQ applied to the result runs in
            // memory, not as a database query.
            return this.DbSet.Query().ToEnumerable().AsQueryable<T>();
        }

        public int Insert(T entity)
        {
            if (entity != null)
            {
                this.DbSet.Insert(entity);
                return 1;
            }

            return 0;
        }

        public int Insert(ICollection<T> entities)
        {
            // Count forces the lazy Select, so every entity is inserted here. The result is the
            // collection size, not a success count.
            return entities.Select(e => this.DbSet.Insert(e)).Count();
        }

        public int Update(T entity)
        {
            if (entity != null && this.DbSet.Update(entity))
            {
                return 1;
            }

            return 0;
        }

        public int Update(ICollection<T> entities)
        {
            // Only updates that found their document count: with three entities and one missing,
            // this returns 2.
            return entities.Select(e => this.DbSet.Update(e)).Count(updated => updated);
        }
    }
}
