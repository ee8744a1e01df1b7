/*
 * Contract for storing DEM privilege elevation profiles: insert or update one, fetch one by id or
 * all of them, and delete one by id.
 */
using Core.Model.Dem;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Dem.Provider
{
    public interface IDemPrivilegeElevationPolicyProvider
    {
        Task UpsertAsync(DemPrivilegeElevationProfileEntity profile);
        Task<DemPrivilegeElevationProfileEntity> GetProfileByIdAsync(string profileId);
        Task<IEnumerable<DemPrivilegeElevationProfileEntity>> GetAllProfilesAsync();
        Task DeleteProfileAsync(string profileId);
    }
}
