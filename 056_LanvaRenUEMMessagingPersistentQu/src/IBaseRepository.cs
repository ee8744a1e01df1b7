/*
 * Declares synchronous repository operations over one entity type; the shown implementation
 * returns an int count of affected documents from each write and a query from reads.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    public interface IBaseRepository<T> where T : class
    {
        int DeleteAll();

        int Delete(string entityId);

        int Delete(T entity);

        int Delete(ICollection<T> collection);

        IQueryable<T> Get();

        int Insert(T entity);

        int Insert(ICollection<T> entities);

        int Update(T entity);

        int Update(ICollection<T> entities);
    }
}
