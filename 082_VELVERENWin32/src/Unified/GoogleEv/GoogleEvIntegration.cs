/*
 * Reports the Google Endpoint Verification device resource ids from the enrolled user's
 * accounts.json to the server, and keeps file watchers that re-run the sync when those files
 * change. SyncGoogleEvResourceIdsAsync is the entry point, and it runs under a one-slot semaphore.
 * It validates the reporting URL and the user's home directory and checks the enablement setting.
 * It then either watches and reads the Endpoint Verification folder or, if that folder is absent,
 * watches its parent Google folder. Watcher callbacks call the same method with forceSync true, so
 * scheduled and file-driven syncs run one at a time. Reported ids are compared with a
 * comma-separated registry cache so that unchanged, non-forced reports are skipped.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.FileWatcher;
using VELVEREN.Win32.Agent.Entity.GoogleEv;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FileWatcher;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.GoogleEv
{
    public class GoogleEvIntegration : IHandleGoogleEvIntegration
    {
        private readonly ILogger<GoogleEvIntegration> logger;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHelper helper;
        private readonly IFileWatcher fileWatcher;
        private readonly IReportGoogleEvIntegration reportGoogleEvIntegration;
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        /// <summary>
        /// Serializes every sync, including those started by watcher callbacks. SemaphoreSlim is
        /// not reentrant, so code inside the locked section must not await
        /// SyncGoogleEvResourceIdsAsync directly, or it would wait on itself forever.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        /// <summary>
        /// Last home directory obtained while a user was logged on. It is kept in memory so that a
        /// forced sync with nobody logged on, such as during logout or shutdown, can still locate
        /// accounts.json. It stays empty until the first logged-on validation succeeds.
        /// </summary>
        private string cacheUserHomeDirectory;
        /// <summary>
        /// Id of the watcher on the parent Google folder only; Guid.Empty means none is held. The
        /// accounts watcher's id is not stored here.
        /// </summary>
        private Guid watcherId;


        public GoogleEvIntegration(
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            ILogger<GoogleEvIntegration> logger,
            IFileWatcher fileWatcher,
            IReportGoogleEvIntegration reportGoogleEvIntegration,
            IRegistryManager registryManager,
            IAgentSettingBusiness agentSettingBusiness)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.logger = logger;
            this.fileWatcher = fileWatcher;
            this.reportGoogleEvIntegration = reportGoogleEvIntegration;
            this.registryManager = registryManager;
            this.agentSettingBusiness = agentSettingBusiness;
        }

        /// <summary>
        /// Returns true only when the ids were reported or already match the registry cache; every
        /// skip, missing file or caught exception yields false. With forceSync true, the call
        /// ignores the existing-watcher short circuit, may use the cached home directory when
        /// nobody is logged on, and reports even when the cache matches.
        /// </summary>
        public async Task<bool> SyncGoogleEvResourceIdsAsync(bool forceSync = false)
        {
            await lockObject.WaitAsync().ConfigureAwait(false);

            try
            {
                // Validation fails when a non-forced call finds the accounts watcher already
                // registered, when no valid reporting URL is configured, or when no home directory
                // can be resolved.
                var (isValidAndUserLoggedOn, userHomeDirectory) = await ValidateGoogleIntegrationJsonAsync(forceSync).ConfigureAwait(false);
                if (!isValidAndUserLoggedOn)
                {
                    logger.LogDebug("Google integration JSON is not valid or user home directory is missing.");
                    return false;
                }

                if (!await IsGoogleEvEnabledAsync().ConfigureAwait(false))
                {
                    logger.LogDebug("Google EV is not enabled.");
                    return false;
                }

                var googleInstallationPath = Path.Combine(userHomeDirectory, "AppData\\Local\\Google\\Endpoint Verification");

                // Endpoint Verification is installed. The parent-folder watcher that waited for it
                // is disposed, the folder itself is watched for accounts changes, and then the ids
                // are read and reported.
                var isDirectorySealed = fileSystemWrapper.IsDirectoryExists(googleInstallationPath);
                if (isDirectorySealed)
                {
                    DisposeExistingWatcherIfAny();
                    CheckAndAddWatcherForGoogleEv(googleInstallationPath);
                    return await FetchGoogleResourceIdsAndReportAsync(forceSync, userHomeDirectory).ConfigureAwait(false);
                }
                else
                {
                    // Not installed yet: the parent Google folder is watched, so a write to
                    // Endpoint Verification starts a forced sync that then takes the branch above.
                    // If the Google folder itself is missing, no watcher is added and a later call
                    // tries again.
                    var googleFolderPath = Path.Combine(userHomeDirectory, "AppData\\Local\\Google");
                    CheckAndAddWatcherForGoogleFolder(googleFolderPath);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Google Sync Failed in SyncGoogleEvResourceIdsAsync. UserHomeDirectory: {UserHomeDirectory}", cacheUserHomeDirectory);
            }
            finally
            {
                // Released in finally, so an exception in any step cannot leave later syncs,
                // including watcher-triggered ones, blocked on WaitAsync.
                lockObject.Release();
            }

            return false;
        }

        /// <summary>
        /// A registered GoogleEvIntegration watcher means the Endpoint Verification folder is
        /// already watched; non-forced syncs treat that as already handled.
        /// </summary>
        public bool IsSubscribedToFileWatcher()
        {
            return fileWatcher.GetWatcherForType(FileWatcherEnum.GoogleEvIntegration) != null;
        }

        public bool IsSubscribedToLocalFileWatcher()
        {
            return fileWatcher.GetWatcherForType(FileWatcherEnum.GoogleEvIntegrationLocal) != null;
        }

        /// <summary>
        /// Fetches the accounts json, creates a list of resource ids and reports them to GFS endpoint.
        /// </summary>
        private async Task<bool> FetchGoogleResourceIdsAndReportAsync(bool forceSync, string userHomeDirectory)
        {
            // The file is read fresh on every call. When it is missing, false is returned without
            // touching the cache or the server.
            var googleResourceFilePath = Path.Combine(userHomeDirectory, "AppData\\Local\\Google\\Endpoint Verification\\accounts.json");
            if (!fileSystemWrapper.IsFileExists(googleResourceFilePath))
            {
                logger.LogWarning("Unable to obtain file {googleResourceFilePath}. Google EV Sync Postponed.", googleResourceFilePath);
                return false;
            }

            // accounts.json is read as a JSON object whose property values each hold a Device with
            // a ResourceId; the property names are not used. A null result or an empty object ends
            // the sync.
            var googleEvListEntities = JsonConvert.DeserializeObject<Dictionary<string, GoogleEvJsonDeviceEntity>>(fileSystemWrapper.ReadAllText(googleResourceFilePath));
            if (googleEvListEntities == null || googleEvListEntities.Count == 0)
            {
                logger.LogWarning("Unable to obtain Resource Ids from the file {googleResourceFilePath}. Google EV Sync Postponed.", googleResourceFilePath);
                return false;
            }

            // Entries with a null or empty ResourceId are dropped, so a file in which no device
            // has an id also ends the sync below.
            var deviceResourceIds = googleEvListEntities.Values
                .Where(d => !string.IsNullOrEmpty(d.Device.ResourceId))
                .Select(x => x.Device.ResourceId).ToList();
            if (deviceResourceIds.Count == 0)
            {
                logger.LogWarning("Resource ids in {googleResourceFilePath} are empty. Google EV Sync Postponed.", googleResourceFilePath);
                return false;
            }

            // if cache and report data are same and not forceful sync, do not sync
            var googleCacheResourceIds = GetResourceIdsFromRegistryCache();
            // Example: file ids [a, b] and registry value "a,b" give equal counts and pass
            // EquivalentTo, so a non-forced call returns true without contacting the server.
            // Watcher callbacks pass forceSync true and therefore report even then.
            if (deviceResourceIds.Count == googleCacheResourceIds.Count &&
                deviceResourceIds.EquivalentTo(googleCacheResourceIds) &&
                !forceSync)
            {
                logger.LogDebug("Validated Cache with Google EV, sync not required.");
                return true;
            }

            logger.LogDebug("Reporting Google ResourceIds to Server.");
            // On success the report also rewrites the registry cache, which is what the comparison
            // above reads next time.
            var isReportsSynced = await reportGoogleEvIntegration.ReportGoogleResourceIdsAsync(deviceResourceIds).ConfigureAwait(false);
            logger.LogInformation("Google ResourceIds Sync result: {IsReportsSynced}.", isReportsSynced);

            return isReportsSynced;
        }

        private void CheckAndAddWatcherForGoogleEv(string filePath)
        {
            try
            {
                if (IsSubscribedToFileWatcher())
                {
                    logger.LogDebug("File Watcher Subscribed for File path {filePath}", filePath);
                }
                else
                {
                    AddWatcherToDirectory(filePath, FileWatcherEnum.GoogleEvIntegration, "accounts");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to add watcher for Google EV Integration.");
            }
        }

        /// <summary>
        /// Returns the cached ids split on commas. It returns an empty list when the key or value
        /// is missing or reading fails. An empty list never matches the non-empty id list of the
        /// caller, so that case always reports.
        /// </summary>
        private List<string> GetResourceIdsFromRegistryCache()
        {
            var googleResourceIds = new List<string>();

            try
            {
                var googleCacheSubKey = registryManager.OpenSubKey("SOFTWARE\\LANVAREN\\GoogleEv", writable: false);
                logger.LogDebug("googleCacheSubKey {googleCacheSubKey}", googleCacheSubKey);
                if (googleCacheSubKey == null)
                {
                    return googleResourceIds;
                }

                // The cast throws if the stored value is not a string; the catch below turns that
                // into an empty list.
                var cachedIds = (string)registryManager.GetValue(googleCacheSubKey, "ResourceIds");
                logger.LogDebug("cachedIds {cachedIds}", cachedIds);
                if (string.IsNullOrEmpty(cachedIds))
                {
                    return googleResourceIds;
                }
                // Example: "id1,id2" becomes [id1, id2], the reverse of the comma join that
                // UpdateCacheWithResourceIds writes.
                googleResourceIds = cachedIds.Split(',').ToList();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get Resource Ids from cache.");
            }

            return googleResourceIds;
        }

        private void CheckAndAddWatcherForGoogleFolder(string filePath)
        {
            try
            {
                if (IsSubscribedToLocalFileWatcher())
                {
                    logger.LogDebug("File Watcher Subscribed for File path {filePath}", filePath);
                }
                else
                {
                    // Only this parent-folder watcher's id is kept, so DisposeExistingWatcherIfAny
                    // can remove it once Endpoint Verification appears. Guid.Empty from a failed
                    // add leaves watcherId unchanged.
                    var guid = AddWatcherToDirectory(filePath, FileWatcherEnum.GoogleEvIntegrationLocal, "Endpoint Verification");
                    if (guid != Guid.Empty)
                    {
                        watcherId = guid;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to add watcher for Google EV Integration.");
            }
        }

        /// <summary>
        /// Returns the watcher id, or Guid.Empty when the directory does not exist or the file
        /// watcher returns Guid.Empty. The watcher reacts to last-write changes matching filter, in
        /// the folder and its subfolders, by running a forced sync.
        /// </summary>
        private Guid AddWatcherToDirectory(string filePath, FileWatcherEnum fileWatcherEnum, string filter)
        {
            if (!fileSystemWrapper.IsDirectoryExists(filePath))
            {
                return Guid.Empty;
            }

            var fileWatcherModel = new FileWatcherModel
            {
                FilePath = filePath,
                ActionMethod = async () =>
                {
                    try
                    {
                        logger.LogInformation("Watcher from {filePath}", filePath);
                        // The sync is forced so that the existing accounts watcher does not make
                        // validation return early; if another sync is running, this call waits on
                        // the semaphore.
                        await SyncGoogleEvResourceIdsAsync(true).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Exception");
                    }
                },
                EnableRaisingEvents = true,
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.LastWrite,
                Filter = filter,
                Type = fileWatcherEnum
            };

            var guid = fileWatcher.AddToWatcher(fileWatcherModel);
            if (guid != Guid.Empty)
            {
                logger.LogDebug("Successfully added watcher for Google EV Integration,File Path: {filePath}", filePath);
            }
            else
            {
                logger.LogWarning("Failed to add watcher for Google EV Integration,File Path: {filePath}", filePath);
            }

            return guid;
        }

        private async Task<(bool isValidAndUserLoggedOn, string userHomeDirectory)> ValidateGoogleIntegrationJsonAsync(bool forceSync)
        {
            // Once the accounts watcher exists, non-forced calls such as the logon trigger stop
            // here and leave syncing to the watcher.
            if (!forceSync && IsSubscribedToFileWatcher())
            {
                logger.LogDebug("File Watcher Subscription exists for Google Integration.");
                return (false, string.Empty);
            }

            var googleIntegrationUrl = await reportGoogleEvIntegration.GetGoogleEvIntegrationUrlAsync().ConfigureAwait(false);
            if (string.IsNullOrEmpty(googleIntegrationUrl))
            {
                return (false, string.Empty);
            }

            // When a user is logged on, the home directory is resolved and cached. When nobody is
            // logged on, only a forced call continues, falling back to cacheUserHomeDirectory
            // below.
            var userLoggedIn = helper.IsLoggedOn();

            // cache is to sync google EV reports on logout and shutdown when user token and can not be fetched.
            // if google installation detects during logout or shutdown, this cache value will be used.
            var userHomeDirectory = string.Empty;
            if (!userLoggedIn)
            {
                if (!forceSync)
                {
                    logger.LogWarning("User Session not available. Unable to sync google EV resource Ids.");
                    return (false, string.Empty);
                }
            }
            else
            {
                userHomeDirectory = await helper.GetEnrolledUserHomeDirectoryAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(userHomeDirectory))
                {
                    logger.LogWarning("Unable to fetch user home directory. Google EV Sync Postponed.");
                    return (false, userHomeDirectory);
                }

                cacheUserHomeDirectory = userHomeDirectory;
            }

            // A non-empty value here comes from the logged-on branch. Otherwise this is a forced
            // call with nobody logged on, and it can only proceed if an earlier logged-on call
            // stored a directory.
            if (!string.IsNullOrEmpty(userHomeDirectory))
            {
                return (true, userHomeDirectory);
            }

            // if user token not found, cached home directory will be used for google ev sync.
            if (string.IsNullOrEmpty(cacheUserHomeDirectory))
            {
                logger.LogWarning("Unable to fetch user home directory. Google EV Sync Postponed.");
                return (false, userHomeDirectory);
            }

            logger.LogDebug("Using cache file location for Google EV : {cacheUserHomeDirectory}", cacheUserHomeDirectory);
            userHomeDirectory = cacheUserHomeDirectory;

            return (true, userHomeDirectory);
        }

        private async Task<bool> IsGoogleEvEnabledAsync()
        {
            // The enablement answer is stored as an agent setting. When the setting is empty, the
            // server is asked once and "True" or "False" (bool.ToString) is saved. Later calls
            // parse the saved value, and anything that is not a boolean counts as disabled.
            // ReportGoogleEvIntegration can also write "False", after which syncs stop here.
            var agentSettingModel = await agentSettingBusiness.GetSettingsAsync("GoogleConditionalAccessEnabled").ConfigureAwait(false);

            if (string.IsNullOrEmpty(agentSettingModel?.Value))
            {
                // Cache enabled state on first call to avoid repeated checks
                var isConditionalAccessEnabled = await reportGoogleEvIntegration.IsGoogleConditionalAccessEnabledAsync().ConfigureAwait(false);
                // The server result is saved even when it is false because a request failed, since
                // IsGoogleConditionalAccessEnabledAsync returns false on every error path.
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "GoogleConditionalAccessEnabled",
                    Value = isConditionalAccessEnabled.ToString()
                }).ConfigureAwait(false);
                return isConditionalAccessEnabled;
            }

            // Parse the cached value instead of making another call
            if (!bool.TryParse(agentSettingModel.Value, out var googleEvEnabled))
            {
                logger.LogWarning("Failed to parse GoogleEVEnabled setting value: {Value}", agentSettingModel.Value);
                return false;
            }

            return googleEvEnabled;
        }


        private void DisposeExistingWatcherIfAny()
        {
            // Only the parent-folder watcher is tracked. Clearing watcherId afterwards keeps a
            // second call from disposing the same id again.
            if (watcherId != Guid.Empty)
            {
                fileWatcher.DisposeFileWatcher(watcherId);
                logger.LogInformation("Disposed File Watcher with {WatcherId}", watcherId);
                watcherId = Guid.Empty;
            }
        }
    }
}
