/*
 * Extends the generic custom query contract with a delete limited to given uuids for one user sid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface ICustomQueryDetailRepository : IGenericRepositoryAsync<CustomQueryDetailModel>
    {
        Task<int> DeleteAsync(ICollection<string> uuids, string userSid);
    }
}
