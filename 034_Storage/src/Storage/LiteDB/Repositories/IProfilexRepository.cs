/*
 * Extends the generic profilex contract with a delete by a set of ids for one user sid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IProfilexRepository : IGenericRepositoryAsync<ProfilexModel>
    {
        Task<int> DeleteProfilexAsync(ICollection<string> profilexIds, string userSid);
    }
}
