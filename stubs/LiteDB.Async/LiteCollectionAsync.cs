// Stand-in for the LiteDB.Async package, which the registry does not serve: the collection and
// query members the parts call, each handing on to the served LiteDB 5 on a pool thread.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public interface ILiteCollectionAsync<T>
    {
        ILiteQueryableAsync<T> Query();

        Task<T> FindOneAsync(Expression<Func<T, bool>> predicate);

        Task<BsonValue> InsertAsync(T entity);

        Task<int> InsertBulkAsync(IEnumerable<T> entities, int batchSize = 5000);

        Task<bool> UpdateAsync(T entity);

        Task<int> UpdateAsync(IEnumerable<T> entities);

        Task<bool> UpsertAsync(T entity);

        Task<int> UpsertAsync(IEnumerable<T> entities);

        Task<bool> DeleteAsync(BsonValue id);

        Task<int> DeleteAllAsync();

        Task<int> DeleteManyAsync(BsonExpression predicate);

        Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate);
    }

    public interface ILiteQueryableAsync<T>
    {
        ILiteQueryableAsync<T> Where(Expression<Func<T, bool>> predicate);

        Task<List<T>> ToListAsync();

        Task<IEnumerable<T>> ToEnumerableAsync();
    }

    internal sealed class LiteCollectionAsync<T> : ILiteCollectionAsync<T>
    {
        private readonly ILiteCollection<T> collection;
        private readonly LiteRunner runner;

        public LiteCollectionAsync(ILiteCollection<T> collection, LiteRunner runner)
        {
            this.collection = collection;
            this.runner = runner;
        }

        public ILiteQueryableAsync<T> Query() => new LiteQueryableAsync<T>(collection.Query(), runner);

        public Task<T> FindOneAsync(Expression<Func<T, bool>> predicate) => runner.Run(() => collection.FindOne(predicate));

        public Task<BsonValue> InsertAsync(T entity) => runner.Run(() => collection.Insert(entity));

        public Task<int> InsertBulkAsync(IEnumerable<T> entities, int batchSize = 5000) => runner.Run(() => collection.InsertBulk(entities, batchSize));

        public Task<bool> UpdateAsync(T entity) => runner.Run(() => collection.Update(entity));

        public Task<int> UpdateAsync(IEnumerable<T> entities) => runner.Run(() => collection.Update(entities));

        public Task<bool> UpsertAsync(T entity) => runner.Run(() => collection.Upsert(entity));

        public Task<int> UpsertAsync(IEnumerable<T> entities) => runner.Run(() => collection.Upsert(entities));

        public Task<bool> DeleteAsync(BsonValue id) => runner.Run(() => collection.Delete(id));

        public Task<int> DeleteAllAsync() => runner.Run(() => collection.DeleteAll());

        public Task<int> DeleteManyAsync(BsonExpression predicate) => runner.Run(() => collection.DeleteMany(predicate));

        public Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate) => runner.Run(() => collection.DeleteMany(predicate));
    }

    internal sealed class LiteQueryableAsync<T> : ILiteQueryableAsync<T>
    {
        private readonly ILiteQueryable<T> query;
        private readonly LiteRunner runner;

        public LiteQueryableAsync(ILiteQueryable<T> query, LiteRunner runner)
        {
            this.query = query;
            this.runner = runner;
        }

        public ILiteQueryableAsync<T> Where(Expression<Func<T, bool>> predicate) => new LiteQueryableAsync<T>(query.Where(predicate), runner);

        public Task<List<T>> ToListAsync() => runner.Run(() => query.ToList());

        public Task<IEnumerable<T>> ToEnumerableAsync() => runner.Run(() => (IEnumerable<T>)query.ToList());
    }
}
