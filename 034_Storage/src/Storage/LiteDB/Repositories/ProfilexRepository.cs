/*
 * Keeps profilex records in a LiteDB collection keyed by CompositeKey. Its batch delete treats
 * user and device profiles differently.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    /// <see cref="ProfilexModel"/>
    public class ProfilexRepository : GenericRepositoryAsync<ProfilexModel>, IProfilexRepository 
    {
        static ProfilexRepository()
        {
            // Runs once before the type is first used and makes CompositeKey the document id on
            // the global mapper, with auto-id enabled.
            BsonMapper.Global.Entity<ProfilexModel>().Id(oid => oid.CompositeKey, true);
        }

        public ProfilexRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        /// <inheritdoc/>
        public async Task<int> DeleteProfilexAsync(ICollection<string> profilexIds, string userSid)
        {
            // An empty list returns 0 without touching the collection.
            if (profilexIds.Count == 0)
            {
                return 0;
            }

            // User-context records (case-insensitive) are removed only when they belong to the
            // given userSid.
            var resultCountForUserProfile = await DbSet.DeleteManyAsync(e => profilexIds.Contains(e.CompositeKey) && e.ProfileContext.Equals("User", System.StringComparison.OrdinalIgnoreCase) && e.UserSid == userSid).ConfigureAwait(false);
            // Device-context records are removed for any user.
            var resultCountForDeviceProfile = await DbSet.DeleteManyAsync(e => profilexIds.Contains(e.CompositeKey) && e.ProfileContext.Equals("Device", System.StringComparison.OrdinalIgnoreCase)).ConfigureAwait(false);

            // For example, ids "a" and "b", with a User record "a" for this SID and a Device
            // record "b", give 1 + 1 = 2. User records of other SIDs are kept.
            return resultCountForUserProfile + resultCountForDeviceProfile;
        }
    }
}
