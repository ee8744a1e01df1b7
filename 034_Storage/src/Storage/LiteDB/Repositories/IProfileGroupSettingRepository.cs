/*
 * Extends the generic profile group setting contract with four deletes. They take one setting id,
 * a setting id with a key name, a collection of setting ids, or a profile group id that selects
 * all of that group's settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IProfileGroupSettingRepository : IGenericRepositoryAsync<ProfileGroupSettingModel>
    {
        Task<int> DeleteProfileGroupSettingAsync(string profileGroupSettingId);
        Task<int> DeleteProfileGroupSettingAsync(string profileGroupSettingId, string keyName);
        Task<int> DeleteProfileGroupSettingAsync(ICollection<string> profileGroupSettingIds);
        Task<int> DeletePgSettingByPgIdAsync(string profileGroupId);
    }
}
