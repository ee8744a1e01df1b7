using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories
{
    /// <summary>
    /// Responsible for the profile metadata collection
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ProfileMetadataRepository : GenericRepositoryAsync<ProfileMetadataModel>, IProfileMetadataRepository
    {
        public ProfileMetadataRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        /// <summary>
        /// Responsible for deleting the profile metadata from the profile metadata collection 
        /// </summary>
        public async Task DeleteProfileMetadataAsync(Guid profileUuid, string userSid)
        {
            if (profileUuid == Guid.Empty || string.IsNullOrWhiteSpace(userSid))
            {
                return;
            }

            await this.DbSet.DeleteManyAsync(
                p => p.UserSid == userSid && p.ProfileUuid == profileUuid).ConfigureAwait(false);
        }
    }
}
