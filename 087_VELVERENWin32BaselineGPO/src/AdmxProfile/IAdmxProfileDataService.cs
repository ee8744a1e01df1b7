using Core.Model;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile
{
    /// <summary>
    /// Provides data access and profile management operations for ADMX profiles.
    /// </summary>
    public interface IAdmxProfileDataService
    {
        /// <summary>
        /// Gets all ADMX profile groups from the database asynchronously.
        /// </summary>
        /// <returns>An array of ADMX ProfileGroupModel.</returns>
        Task<ProfileGroupModel[]> GetAdmxProfilesByGroupsAsync();

        /// <summary>
        /// Converts profile group models to AdmxDduiProfileEntity objects asynchronously.
        /// </summary>
        /// <param name="profileGroupModels">The profile groups to convert.</param>
        /// <returns>A collection of AdmxDduiProfileEntity objects.</returns>
        Task<IEnumerable<AdmxDduiProfileEntity>> GetAdmxProfileEntitiesAsync(IEnumerable<Core.Model.ProfileGroupModel> profileGroupModels);

        /// <summary>
        /// Determines if revert is required by comparing profile versions.
        /// </summary>
        /// <param name="profileEntities">Profile entities to check.</param>
        /// <returns>True if revert is required, otherwise false.</returns>
        Task<bool> IsRevertRequired(IEnumerable<AdmxDduiProfileEntity> profileEntities);

        /// <summary>
        /// Saves an ADMX profile to the database asynchronously.
        /// </summary>
        /// <param name="profile">The profile to save.</param>
        /// <returns>True if the profile is saved successfully, false otherwise.</returns>
        Task<bool> SaveAdmxProfileDetailsInDbAsync(AdmxDduiProfileEntity profile);
    }
}
