/*
 * Extends the generic profile group contract with deletes taking one profile group id or a
 * collection of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IProfileGroupRepository : IGenericRepositoryAsync<ProfileGroupModel>
    {
        Task<int> DeleteProfileGroupAsync(string profileGroupId);
        Task<int> DeleteProfileGroupAsync(ICollection<string> profileGroupIds);
    }
}
