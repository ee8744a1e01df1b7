/*
 * Keeps profile groups in a LiteDB collection and adds deletes by group id, singly or in batches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    /// <see cref="ProfileGroupModel"/>
    public class ProfileGroupRepository : GenericRepositoryAsync<ProfileGroupModel>, IProfileGroupRepository
    {
        public ProfileGroupRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        /// <inheritdoc/>
        public Task<int> DeleteProfileGroupAsync(string profileGroupId)
        {
            // Filter delete on Id. Returns how many records matched, 0 if none.
            return DbSet.DeleteManyAsync(e => e.Id.Equals(profileGroupId));
        }

        /// <inheritdoc/>
        public Task<int> DeleteProfileGroupAsync(ICollection<string> profileGroupIds)
        {
            // Removes every group whose Id is in the list.
            return DbSet.DeleteManyAsync(e => profileGroupIds.Contains(e.Id));
        }
    }
}
