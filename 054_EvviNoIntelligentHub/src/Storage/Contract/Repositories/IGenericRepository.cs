using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Storage.Contract.Repositories
{
	/// <summary>
	/// Common persistence operations; the Task&lt;int&gt; results carry a count.
	/// </summary>
	public interface IGenericRepository<T> where T : class
	{
		/// <summary>
		/// Deletes all entries from the database from this repository
		/// </summary>
		/// <returns></returns>
		Task<int> DeleteAll();

		/// <summary>
		/// Deletes an entry from this repository
		/// </summary>
		/// <returns></returns>
		Task<int> DeleteAsync(T entity);

		/// <summary>
		/// Deletes a list of entries from this repository
		/// </summary>
		/// <returns></returns>
		Task<int> DeleteAsync(IEnumerable<T> collection);

		/// <summary>
		/// Get a list of the given type
		/// </summary>
		/// <returns></returns>
		IQueryable<T> Get();

		/// <summary>
		/// Save a list of entries
		/// </summary>
		/// <param name="collection"></param>
		Task<int> InsertAllAsync(IEnumerable<T> collection);

		/// <summary>
		/// Save a single entry
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		Task<int> InsertAsync(T entity);

		/// <summary>
		/// Update a list of entries
		/// </summary>
		/// <param name="entities"></param>
		/// <returns></returns>
		Task<int> UpdateAllAsync(IEnumerable<T> entities);

		/// <summary>
		/// Update an entry
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		Task<int> UpdateAsync(T entity);

		/// <summary>
		/// Update an entry if exists, otherwise save it.
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		Task<int> UpsertAsync(T entity);
	}
}
