/*
 * Defines the async contract that every repository here inherits. Deletes and bulk writes return
 * counts as Task<int>, single inserts, updates and upserts return Task<bool>, and reads return
 * sequences. Deletes accept an id string, an entity, a LiteDB BsonExpression or an entity
 * collection, and several concrete repositories override the entity forms.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LiteDB;

namespace Storage.Repositories
{
    public interface IGenericRepositoryAsync<T> where T : class
    {
        Task<int> DeleteAllAsync();
        Task<int> DeleteAsync(string entityId);
        Task<int> DeleteAsync(T entity);
        Task<int> DeleteManyAsync(BsonExpression filter);
        Task<int> DeleteManyAsync(ICollection<T> collection);
        Task<IEnumerable<T>> GetAllAsync();
        Task<IEnumerable<T>> GetManyAsync(Expression<Func<T, bool>> filter);
        Task<bool> InsertAsync(T entity);
        Task<int> InsertManyAsync(IEnumerable<T> collection);
        Task<bool> UpdateAsync(T entity);
        Task<int> UpdateManyAsync(IEnumerable<T> entities);
        Task<bool> UpsertAsync(T entity);
        Task<int> UpsertManyAsync(IEnumerable<T> entities);
    }
}
