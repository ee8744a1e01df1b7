using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile
{
    /// <summary>
    /// Manager for Admx Profile operations.
    /// </summary>
    public interface IAdmxProfileManager
    {
        /// <summary>
        /// Installs Admx Profiles and returns execution results keyed by ProfileUuid.
        /// </summary>
        Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(IEnumerable<AdmxDduiProfileEntity> profiles);

        /// <summary>
        /// Reverts every applied ADMX policy for machine and, when someone is logged on, user
        /// scope. Returns false if the restore throws.
        /// </summary>
        bool RevertAllAdmxProfiles();

        /// <summary>
        /// Gets all ADMX profiles from the database asynchronously.
        /// </summary>
        /// <returns>A collection of ADMX profile entities.</returns>
        Task<IEnumerable<AdmxDduiProfileEntity>> GetAdmxProfilesAsync();

        /// <summary>
        /// Gets all ADMX profiles from the database asynchronously, with the option to exclude a specific profile.
        /// </summary>
        /// <param name="profileToExclude">The profile group ID to exclude from the results.</param>
        /// <returns>A collection of ADMX profile entities.</returns>
        Task<IEnumerable<AdmxDduiProfileEntity>> GetFilteredAdmxProfilesAsync(string profileToExclude);

        /// <summary>
        /// Checks if any of the provided ADMX profiles require a revert before being installed.
        /// </summary>
        /// <param name="profileEntities">Profile entities to check.</param>
        /// <returns>True if revert is required, false otherwise.</returns>
        Task<bool> IsRevertRequired(IEnumerable<AdmxDduiProfileEntity> profileEntities);
    }
}
