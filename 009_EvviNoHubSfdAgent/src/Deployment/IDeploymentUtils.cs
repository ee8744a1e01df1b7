using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides SfD management utilities to the plugin.
    /// </summary>
    public interface IDeploymentUtils
    {
        /// <summary>
        /// Checks if the Sfx COM API is installed on the system.
        /// </summary>
        int CheckFeatureSfXInstalled();

        /// <summary>
        /// Check if the required apps are installed if the 'RequiredApps' switch is set in the AgentConfig.xml file.
        /// </summary>
        /// <returns>0 if succeeded. 1 if there were any install failures</returns>
        Task<int> CheckRequiredAppsAsync();

        /// <summary>
        /// Detects the requirements and current state (installed or not) of app management operations.
        /// </summary>
        /// <param name="userSid">User SID.</param>
        /// <param name="flags">Deployment operation flags, Dependency only works for detect and with alternateContent</param>
        /// <param name="mdmAccountId">SID as text representing a logged in user to MDM.</param>
        /// <param name="immediate">Indicate the operation should start immediately vs schedule as a deferral.</param>
        /// <param name="wait">Wait until the operation has completed.</param>
        /// <param name="manifestIds">App manifests to process.</param>
        /// <returns>0 if successful.</returns>
        Task<int> DetectAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds);

        /// <summary>
        /// Retrieves the Active Applications for a user.
        /// </summary>
        /// <param name="appId">AppId from BUEM.</param>
        /// <param name="userSid">User SID (can be empty).</param>
        /// <returns>0 if successful.</returns>
        int GetApp(string appId, string userSid);

        /// <summary>
        /// Retrieves the Active Applications for a user.
        /// </summary>
        /// <param name="userSid">User SID (can be empty).</param>
        /// <param name="includeHiddenApps">Indicates if hidden apps should be included in the result.</param>
        /// <returns>0 if successful.</returns>
        int GetApps(string userSid, bool includeHiddenApps);

        /// <summary>
        /// Retrieves an archived app state for a user.
        /// </summary>
        /// <param name="appId">AppId from BUEM.</param>
        /// <param name="userSid">User SID.</param>
        /// <returns>0 if successful.</returns>
        int GetArchivedApp(string appId, string userSid);

        /// <summary>
        /// Gets the list of archived apps from the file system for a user.
        /// </summary>
        /// <param name="userSid">The user's SID (can be empty).</param>
        /// <param name="includeHiddenApps">Whether hidden apps should be included.</param>
        /// <returns>0 if successful.</returns>
        int GetArchivedApps(string userSid, bool includeHiddenApps);

        /// <summary>
        /// Gets the hub cache XML string contents from the HubServices.
        /// </summary>
        /// <param name="cacheName">Name of the hub cache to retrieve data from.</param>
        /// <param name="cacheEntryId">Cache entry Id to locate in the cache.</param>
        /// <returns>0 if successful.</returns>
        Task<int> GetCacheAsync(string cacheName, string cacheEntryId);

        /// <summary>
        /// Gets the user SID for string representation.
        /// </summary>
        /// <param name="userSid">Can be an empty string, treated as the current user SID.</param>
        /// <param name="sid">The retrieved SecurityIdentifier instance.</param>
        /// <returns>True if successful.</returns>
        bool GetUserSid(string userSid, out SecurityIdentifier sid);

        /// <summary>
        /// Initiates installation of app management operations.
        /// </summary>
        /// <param name="userSid">User SID.</param>
        /// <param name="flags">Deployment operation flags.</param>
        /// <param name="mdmAccountId">SID as text representing a logged in user to MDM.</param>
        /// <param name="immediate">Indicate the operation should start immediately vs schedule as a deferral.</param>
        /// <param name="wait">Wait until the operation has completed.</param>
        /// <param name="manifestIds">App manifests to process.</param>
        /// <returns>0 if successful.</returns>
        Task<int> InstallAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds);

        /// <summary>
        /// Initiates a rollback installation of app management operations.
        /// </summary>
        /// <param name="flags">Deployment operation flags.</param>
        /// <param name="mdmAccountId">SID as text representing a logged in user to MDM.</param>
        /// <param name="immediate">Indicate the operation should start immediately vs schedule as a deferral.</param>
        /// <param name="wait">Wait until the operation has completed.</param>
        /// <param name="rollbackSetting">The rollback setting of the app.</param>
        /// <returns>0 if successful.</returns>
        Task<int> RollbackInstallAsync(OperationFlags flags, string mdmAccountId, bool immediate, bool wait, AppRollbackSetting rollbackSetting);

        /// <summary>
        /// Notifies the Hub about the Deployment.
        /// </summary>
        /// <param name="dmId">Deployment Manifest Id.</param>  
        /// <param name="userSid">User SID.</param> 
        /// <returns>0 if successful.</returns>
        Task<int> NotifyHubAsync(Guid dmId, string userSid);

        /// <summary>
        /// Instructs the Deployment manager to process queued operations.
        /// </summary>
        /// <returns>0 if success.</returns>
        Task<int> ProcessQueueAsync();

        /// <summary>
        /// The app store and its content is validated.
        /// </summary>
        /// <returns>0 if success.</returns>
        int QueryAppStore();

        /// <summary>
        /// Processes the Hub content cache ensuring all content files are present and correct size.
        /// </summary>
        /// <returns>0 if successful.</returns>
        int QueryContentStore();

        /// <summary>
        /// Performs a reset on the loaded stores or configuration.
        /// </summary>
        /// <param name="name">The specific store to target.</param>
        /// <returns>0 if successful.</returns>
        int Reset(string name);

        /// <summary>
        /// Forces the Deployment Manager to run an operation.
        /// </summary>
        Task<int> RunDeploymentManagerAsync();

        /// <summary>
        /// Enables/Disables the Sfx in the registry.
        /// </summary>
        /// <param name="enable">Set to true to enable.</param>
        /// <param name="registryOnly">Only turn SfD on at the registry level, disconnect any active COM servers.</param>
        /// <returns>0 if successful.</returns>
        int SetSfxEnabled(bool enable, bool registryOnly = false);

        /// <summary>
        /// Enables/Disables the Sfx in the registry.
        /// </summary>
        /// <param name="enable">Set to true to enable.</param>
        /// <param name="registryOnly">Only turn SfD on at the registry level, disconnect any active COM servers.</param>
        /// <returns>0 if successful.</returns>
        Task<int> SetSfxEnabledAsync(bool enable, bool registryOnly = false);

        /// <summary>
        /// Enables file generation of logs at HubPackages/log.
        /// </summary>
        /// <param name="enable">True enables the logging.</param>
        /// <returns>0 if successful.</returns>
        int SetTracingEnabled(bool enable);

        /// <summary>
        /// Initiates a removal of app management operations.
        /// </summary>
        /// <param name="userSid">User SID.</param>
        /// <param name="flags">Deployment operation flags.</param>
        /// <param name="mdmAccountId">SID as text representing a logged in user to MDM.</param>
        /// <param name="immediate">Indicate the operation should start immediately vs schedule as a deferral.</param>
        /// <param name="wait">Wait until the operation has completed.</param>
        /// <param name="manifestIds">App manifests to process.</param>
        /// <returns>0 if successful.</returns>
        Task<int> UninstallAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds);

        /// <summary>
        /// Updates a restart based on scenario.
        /// </summary>
        /// <param name="rebootType">The type of restart.</param>
        /// <param name="appId">The application Id.</param>
        /// <param name="appName">The device application name or description.</param>
        /// <param name="userSid">The user security Id.</param>
        /// <param name="timeout">Seconds to wait before reboot.</param>
        /// <param name="deadlineHours">Max hours to wait.</param>
        /// <param name="installStatus">Installation status required to restart.</param>
        /// <returns>0 if success.</returns>
        int UpdateAppReboot(string rebootType, Guid appId, string appName, string userSid, int timeout, int deadlineHours, uint installStatus);

        /// <summary>
        /// Deletes LocURIs for WUAPS
        /// </summary>
        /// <returns>0 if success or -1 if failure. </returns>
        int DeleteLocURIs();

        /// <summary>
        /// Sets the transformed settings response to the hub client settings cache.
        /// </summary>
        /// <param name="settingsResponse">Transformed settings response.</param>
        /// <returns>0 if successful.</returns>
        Task<int> SetHubClientSettingsAsync(string settingsResponse);

        /// <summary>
        /// Refreshes the V2 Apps from the Registry
        /// </summary>
        /// <returns>0 if successful.</returns>
        Task<int> RefreshAppsV2FromRegistryAsync();

        /// <summary>
        /// Delete the Apps from the Hubcache that were archived due to user seperation
        /// </summary>
        /// <returns>0 if successful.</returns>
        Task<int> DeleteArchivedAppsfromHubCacheAsync();

        /// <summary>
        /// Sets the targeted user against the staging directory
        /// </summary>
        int SetTargetedUserSid(string targetedUserSid);

        /// <summary>
        /// Archives an app.
        /// </summary>
        /// <param name="appId">The application Id.</param>
        /// <returns>0 if successful.</returns>
        int ArchiveApp(Guid appId);

    }
}
