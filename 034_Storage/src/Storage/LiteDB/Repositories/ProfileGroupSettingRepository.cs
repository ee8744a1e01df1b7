/*
 * Keeps profile group settings in a LiteDB collection. It deletes them by document id, by setting
 * id alone or with a name, by a list of ids, or by owning group id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    /// <see cref="ProfileGroupSettingModel"/>
    public class ProfileGroupSettingRepository : GenericRepositoryAsync<ProfileGroupSettingModel>, IProfileGroupSettingRepository
    {
        public ProfileGroupSettingRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
        /// <inheritdoc/>
        public override async Task<int> DeleteAsync(ProfileGroupSettingModel entity)
        {
            // Deletes by document id and maps the true or false result to a count of 1 or 0.
            return await DbSet.DeleteAsync(entity.Id) ? 1 : 0;
        }

        /// <inheritdoc/>
        public Task<int> DeleteProfileGroupSettingAsync(string profileGroupSettingId)
        {
            // Filter delete on Id, returning the matched count.
            return DbSet.DeleteManyAsync(e => e.Id.Equals(profileGroupSettingId));
        }

        /// <inheritdoc/>
        public Task<int> DeleteProfileGroupSettingAsync(ICollection<string> profileGroupSettingIds)
        {
            // Batch delete of every setting whose Id is in the list.
            return DbSet.DeleteManyAsync(e => profileGroupSettingIds.Contains(e.Id));
        }
        /// <inheritdoc/>
        public Task<int> DeleteProfileGroupSettingAsync(string profileGroupSettingId, string keyName)
        {
            // Both fields must match, so other names under the same Id are kept.
            return DbSet.DeleteManyAsync(e => e.Id == profileGroupSettingId && e.Name == keyName);
        }
        /// <inheritdoc/>
        public Task<int> DeletePgSettingByPgIdAsync(string profileGroupId)
        {
            // Clears all settings of one profile group, for example before or after removing that
            // group.
            return DbSet.DeleteManyAsync(e => e.ProfileGroupId.Equals(profileGroupId));
        }
    }
}
