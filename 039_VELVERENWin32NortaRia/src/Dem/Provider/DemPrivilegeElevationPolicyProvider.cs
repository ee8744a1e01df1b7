/*
 * Stores and retrieves privilege elevation profiles through the profile repository. Lookup by id
 * loads every stored profile and filters in memory. Deletion sends a LiteDB equality query on
 * ProfileId, so it removes every record with that id. A blank id is ignored.
 */
using Core.Model.Dem;
using Storage.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Storage.LiteDB.Repositories.Dem;

namespace VELVEREN.Win32.NortaRia.Dem.Provider
{
    public class DemPrivilegeElevationPolicyProvider : IDemPrivilegeElevationPolicyProvider
    {
        private readonly IDemPrivilegeElevationProfileRepository repository;

        public DemPrivilegeElevationPolicyProvider(IDemPrivilegeElevationProfileRepository repository)
        {
            this.repository = repository;
        }

        public Task UpsertAsync(DemPrivilegeElevationProfileEntity profile)
        {
            return repository.UpsertAsync(profile);
        }

        public async Task<DemPrivilegeElevationProfileEntity> GetProfileByIdAsync(string profileId)
        {
            var result = await repository.GetAllAsync().ConfigureAwait(false);
            // Matching uses ordinal, case-sensitive string equality. The result is the first match
            // in repository order, or null when no profile has the id.
            return result.FirstOrDefault(p => p.ProfileId == profileId);
        }

        public async Task<IEnumerable<DemPrivilegeElevationProfileEntity>> GetAllProfilesAsync()
        {
            return await repository.GetAllAsync().ConfigureAwait(false);
        }

        public async Task DeleteProfileAsync(string profileId)
        {
            if (!string.IsNullOrWhiteSpace(profileId))
                await repository.DeleteManyAsync(LiteDB.Query.EQ(nameof(DemPrivilegeElevationProfileEntity.ProfileId), profileId)).ConfigureAwait(false);
        }
    }
}
