/*
 * Builds lists of installed applications from Windows uninstall registry entries. Machine-wide
 * entries come from the 64-bit view and, on a 64-bit OS, also from the 32-bit view; per-user
 * entries are added unless only device apps are requested. Per-user entries are read from the
 * user's hive already under HKEY_USERS, then by loading that hive, and finally over IPC, and each
 * later source is tried only when the earlier ones produced nothing usable. Every registry route
 * ends in the key-reading overload, which turns each uninstall subkey into an Application and
 * applies the system-app and display-name filters. A separate pass removes unmanaged apps that a
 * missing managed entry names as its ParentKeyName.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UnifiedAppSample;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public class ApplicationDetailsProvider : IApplicationDetailsProvider
    {
        private readonly IRegistryManager registryManager;
        private readonly IIpcHelper ipcHelper;
        private readonly IHelper helper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IUserRegistryLoader userRegistryLoader;
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;
        private readonly ILogger<ApplicationDetailsProvider> logger;
        /// <summary>
        /// The collaborators are only stored here; no registry or IPC access happens until a method
        /// is called.
        /// </summary>
        public ApplicationDetailsProvider(
            IRegistryManager registryManager, 
            IHelper helper, 
            IIpcHelper ipcHelper, 
            IUserMapBusiness userMapBusiness,
            IUserRegistryLoader userRegistryLoader,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            ILogger<ApplicationDetailsProvider> logger)
        {
            this.registryManager = registryManager;
            this.ipcHelper = ipcHelper;
            this.helper = helper;
            this.userMapBusiness = userMapBusiness;
            this.userRegistryLoader = userRegistryLoader;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.logger = logger;
        }

        /// <summary>
        /// Gathers machine entries first, then user entries, and returns them sorted by Name; under
        /// the default string comparer, entries with a null Name sort first.
        /// </summary>
        public async Task<IEnumerable<Application>> GetApplicationListDetailsAsync(
            string userSid,
            bool loadOnlyDeviceApplications = false,
            bool includeSystemApps = false, 
            bool includeWithoutDisplayName = false)
        {
            var appList = new List<Application>();
            try
            {
                // The 64-bit view is always read; the 32-bit view adds WOW64 entries only when the
                // OS is 64-bit, so duplicates across views are not merged.
                appList.AddRange(GetApplicationDetailsFromRegistry(RegistryView.Registry64, includeSystemApps, includeWithoutDisplayName));
                if (helper.Is64BitOperatingSystem()) {
                    appList.AddRange(GetApplicationDetailsFromRegistry(RegistryView.Registry32,includeSystemApps, includeWithoutDisplayName));
                }

                if (!loadOnlyDeviceApplications) {
                    // appList is replaced only after the user lookup completes, so a failure there
                    // still returns the machine entries gathered above.
                    appList = appList.Concat(await GetUserAppsAsync(userSid, includeSystemApps, includeWithoutDisplayName).ConfigureAwait(false)).ToList();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller receives whatever was collected
                // before the failure, possibly an empty list.
                logger.LogError(e, "Error while fetching the list of installed applications.");
            }

            return appList.OrderBy(x => x.Name);
        }

        /// <summary>
        /// The 64-bit pass runs first, so an app it removes is already gone from unmanagedApps when
        /// the 32-bit pass looks it up.
        /// </summary>
        public void FilterParentKeyName(List<string> managedAppIdsMissing, List<Application> unmanagedApps)
        {
            FilterParentKeyName(managedAppIdsMissing, unmanagedApps, RegistryView.Registry64);
            if (helper.Is64BitOperatingSystem()) {
                FilterParentKeyName(managedAppIdsMissing, unmanagedApps, RegistryView.Registry32);
            }
        }

        /// <summary>
        /// Reads each subkey of an uninstall key into an Application, keyed by its subkey name, and
        /// returns a fresh list.
        /// </summary>
        public IEnumerable<Application> GetApplicationDetailsFromRegistry(RegistryKey registryKey, bool includeSystemApps = false, bool includeWithoutDisplayName = false)
        {
            logger.LogDebug("Getting App details from Reg Key {reg}", registryKey?.Name);
            var apps = new Dictionary<string, Application>();
            var subKeys = registryManager.GetSubKeyNames(registryKey);
            foreach (var id in subKeys)
            {
                using var subKey = registryManager.OpenSubKey(registryKey, id, false);
                // Subkeys that hold no values at all are skipped before any field is read.
                if (registryManager.GetValueNames(subKey).Length == 0) continue;
                var estimatedSize = registryManager.GetValue(subKey, "EstimatedSize");
                var size = registryManager.GetValue(subKey, "Size");
                var displayVersion = registryManager.GetValue(subKey, "DisplayVersion");
                var displayName = registryManager.GetValue(subKey, "DisplayName") as string;
                // The product key is the last path segment of the subkey's full name, e.g.
                // "...\Uninstall\{ABC}" yields "{ABC}", and it is also used as the Identifier.
                var productKey = registryManager.GetName(subKey).Split('\\').Last();
                var isSystemComponent = registryManager.GetValue(subKey, "SystemComponent");
                var windowsInstaller = registryManager.GetValue(subKey, "WindowsInstaller");
                var installDate = registryManager.GetValue(subKey, "InstallDate") ?? string.Empty;
                var publisher = registryManager.GetValue(subKey, "Publisher") ?? string.Empty;
                var installLocation = registryManager.GetValue(subKey, "InstallLocation") ?? string.Empty;
                var unInstallString = registryManager.GetValue(subKey, "UninstallString") ?? string.Empty;
                var quietUnInstall = registryManager.GetValue(subKey, "QuietUninstallString") ?? string.Empty;
                var languageCode = registryManager.GetValue(subKey, "Language") ?? null;
                var language = string.Empty;
                // A Language value such as 1033 parses to an LCID and becomes "en-US"; an unknown
                // LCID makes GetCultureInfo throw, which leaves language empty.
                if (languageCode is not null && int.TryParse(languageCode.ToString(), out var languageInt)) {
                    try {
                        language = CultureInfo.GetCultureInfo(languageInt).ToString();
                    } catch (Exception) {
                        // ignored
                    }
                }

                var application = new Application
                {
                    AppSize = GetSize(estimatedSize, factor: 1024),
                    DynamicSize = GetSize(size),
                    Version = (displayVersion != null) ? displayVersion.ToString() : string.Empty,
                    Name = (displayName != null)  ? displayName.ToString() : null,
                    ProductKey = productKey ?? string.Empty,
                    InstalledUsingMsi = windowsInstaller != null && windowsInstaller.Equals(1),
                    InstalledDate = installDate.ToString(),
                    InstalledLocation = installLocation.ToString(),
                    InstalledLanguage = language,
                    IsSystemApp = 1.Equals(isSystemComponent),
                    QuietUninstallString = quietUnInstall.ToString(),
                    UnInstallString = unInstallString.ToString(),
                    ReportedPublisher = publisher.ToString(),
                    ReportedType = ReportedType.ReportedByOsDerivative,
                    Identifier = productKey ?? string.Empty
                };

                // Entries with a blank Name, or flagged as system components, are dropped here
                // unless the matching include flag is set.
                if (string.IsNullOrWhiteSpace(application.Name) && includeWithoutDisplayName == false) {
                    continue;
                }

                if (application.IsSystemApp && !includeSystemApps) {
                    continue;
                }

                // When two entries share a product key, the first one read is kept.
                if (!apps.ContainsKey(application.ProductKey))
                {
                    apps.Add(application.ProductKey, application);
                }
            }
            return apps.Values.ToList();
        }  

        /// <summary>
        /// Wraps the key-reading overload for one HKLM registry view and tags every result with the
        /// architecture reported for that view.
        /// </summary>
        private IEnumerable<Application> GetApplicationDetailsFromRegistry(RegistryView view, bool includeSystemApps, bool includeWithoutDisplayName)
        {
            var finalAppList = new List<Application>();
            using (RegistryKey localKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (RegistryKey key = registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false))
                {
                    // A missing Uninstall key in this view yields an empty list rather than an
                    // error.
                    if (key == null)
                        return finalAppList;

                    var appList = GetApplicationDetailsFromRegistry(key, includeSystemApps, includeWithoutDisplayName);
                    var arch = unifiedAppSampleUtility.GetArchitectureType(view);
                    appList?.ForEach(a => a.ArchitectureType = arch);
                    if (appList != null && appList.Any())
                        finalAppList.AddRange(appList);
                }
            }
            return finalAppList;
        }

        /// <summary>
        /// Converts a raw registry value to a long and scales it; null, the empty string, and
        /// values Convert cannot handle (for example "abc", which throws FormatException) all give
        /// 0.
        /// </summary>
        private long GetSize(object value, int factor = 1)
        {
            try
            {
                if (value == null || value.Equals(string.Empty))
                    return 0;

                return Convert.ToInt64(value) * factor;
            }
            catch(Exception ex)
            {
                logger.LogError(ex, "Error while reading size");
                return 0;
            }            
        }

        /// <summary>
        /// Resolves the user's uuid, gathers that user's apps from the first source that works,
        /// filters them, and stamps each with the uuid.
        /// </summary>
        private async Task<IEnumerable<Application>> GetUserAppsAsync(string userSid, bool includeSystemApps, bool includeWithoutDisplayName)
        {
            IEnumerable<Application> apps = null;
            try
            {
                var userUuidStr = await userMapBusiness.GetUserUuidAsync(userSid).ConfigureAwait(false);
                if (string.IsNullOrEmpty(userUuidStr)) {
                    // When the SID has no mapped uuid, the active user's uuid is used instead.
                    userUuidStr = await userMapBusiness.GetActiveUserUuidAsync().ConfigureAwait(false);
                }

                // Without a parseable uuid no user apps are returned, because every result must
                // carry one.
                if (!Guid.TryParse(userUuidStr, out var userUuid))
                {
                    logger.LogError("Failed to get user Uuid");
                    return Enumerable.Empty<Application>();
		        }

                // Try from x64 reg
                if (!string.IsNullOrWhiteSpace(userSid))
                {
                    // These registry routes are tried only for a non-blank SID; a blank SID goes
                    // straight to IPC.
                    var regResult = GetUserAppsFromReg(userSid, includeSystemApps, includeWithoutDisplayName);
                    if (regResult.fromRegSuccess)
                    {
                        apps = regResult.apps;
                    }
                    else
                    {
                        // Loading the hive from disk is attempted only when the mounted hive gave
                        // no result or threw.
                        var loadRegResult = GetUserAppsByLoadingRegHive(userSid, includeSystemApps, includeWithoutDisplayName);
                        if (loadRegResult.fromRegSuccess)
                        {
                            apps = loadRegResult.apps;
                        }
                    }
                }

                // Try from Ipc
                if (apps == null)
                {
                    logger.LogWarning("Attempting to load applications from enrolled user's registry hive. sid : {sid}", userSid);
                    // IPC is the last source and returns null on any failure, which the next check
                    // turns into an empty sequence.
                    apps = await GetUserAppsFromIpcAsync().ConfigureAwait(false);
                }

                if (apps == null)
                    return Enumerable.Empty<Application>();

                // Filtering is repeated here because results from IPC have not passed through the
                // registry filters.
                if (!includeSystemApps)
                    apps = apps.Where(a => !a.IsSystemApp);

                if (!includeWithoutDisplayName)
                    apps = apps.Where(a => !string.IsNullOrWhiteSpace(a.Name));

                // When nothing is left after filtering, a single placeholder entry carrying the
                // user's uuid and a fixed name is returned instead of an empty sequence.
                if (!apps.Any())
                    return new List<Application>
                    {
                        new Application
                        {
                            UserUuid = userUuid,
                            Name = "HUBW_Dummy_User_App"
                        }
                    };

                apps = apps.ForEach(x=> x.UserUuid = userUuid);
                return apps;
            }
            catch (Exception e)
            {
                // On an exception the method falls through and returns whatever apps held at that
                // point, which may be null.
                logger.LogError(e, "Failed to get user apps from registry.");
            }

            return apps;
        }

        /// <summary>
        /// Reads the user's Uninstall key through HKEY_USERS in the 64-bit view and, on a 64-bit
        /// OS, also in the 32-bit view, marking each entry as user scope.
        /// </summary>
        private (bool fromRegSuccess, IEnumerable<Application> apps) GetUserAppsFromReg(string userSid, bool includeSystemApps, bool includeWithoutDisplayName)
        {
            IEnumerable<Application> apps = null;
            // Success means some key was found, even one without entries; e.g. an Uninstall key
            // with no subkeys gives success with an empty list, so no hive load follows.
            var isSuccess = true;
            try
            {
                using var users = registryManager.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                if (users != null)
                {
                    using var subKey = registryManager.OpenSubKey(users, $@"{userSid}\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);
                    if (subKey != null)
                    {
                        apps = GetApplicationDetailsFromRegistry(subKey, includeSystemApps, includeWithoutDisplayName);
                        var arch = unifiedAppSampleUtility.GetArchitectureType(RegistryView.Registry64);
                        apps?.ForEach(a =>{
                            a.IsDeviceScope = false;
                            a.ArchitectureType = arch;
                        });
                    }
                }

                if (helper.Is64BitOperatingSystem())
                {
                    using var wow64Users = registryManager.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32);
                    if (wow64Users != null)
                    {
                        using var subKey = registryManager.OpenSubKey(wow64Users, $@"{userSid}\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);
                        if (subKey != null)
                        {
                            var wow64Apps = GetApplicationDetailsFromRegistry(subKey, includeSystemApps, includeWithoutDisplayName);
                            var arch = unifiedAppSampleUtility.GetArchitectureType(RegistryView.Registry32);
                            wow64Apps?.ForEach(a =>
                            {
                                a.IsDeviceScope = false;
                                a.ArchitectureType = arch;
                            });
                            // The 32-bit entries are appended to the 64-bit ones, or used alone
                            // when the 64-bit key was not found.
                            apps = apps?.Concat(wow64Apps ?? Enumerable.Empty<Application>()) ?? wow64Apps;
                        }
                    }
                }

                // Only when neither view had the key is this reported as a failure, so the caller
                // falls back to loading the hive.
                if (apps == null) {
                    logger.LogError("No user applications found the registry.");
                    isSuccess = false;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get user apps from registry.");
                isSuccess = false;
            }

            return (isSuccess, apps);
        }

        /// <summary>
        /// Loads the user's hive, reads its Uninstall key, and always closes and unloads the hive
        /// in finally, including after the successful return.
        /// </summary>
        private (bool fromRegSuccess, IEnumerable<Application> apps) GetUserAppsByLoadingRegHive(string userSid, bool includeSystemApps, bool includeWithoutDisplayName)
        {
            IEnumerable<Application> apps = null;
            RegistryKey userKey = null;
            var userHive = string.Empty;
            
            try
            {
                // The returned name is both the subkey opened under HKEY_USERS and the handle
                // passed to Unload; a blank name means nothing was loaded.
                userHive = userRegistryLoader.LoadUserReg(userSid);
                if (!string.IsNullOrWhiteSpace(userHive))
                {
                    userKey = registryManager.HkeyUsersOpenSubKey(userHive);
                    // uninstallKey is disposed when this block ends, before the finally block
                    // unloads the hive.
                    using var uninstallKey = userKey != null ? registryManager.OpenSubKey(userKey, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false) : null;
                    if (uninstallKey != null)
                    {
                        // GetApplicationDetailsFromRegistry returns a list read while the hive is
                        // loaded.
                        apps = GetApplicationDetailsFromRegistry(uninstallKey, includeSystemApps, includeWithoutDisplayName);
                        var arch = unifiedAppSampleUtility.GetArchitectureType(RegistryView.Registry64);
                        apps?.ForEach(a =>
                        {
                            a.IsDeviceScope = false;
                            a.ArchitectureType = arch;
                        });
                        return (true, apps);
                    }
                    logger.LogError("Failed to read the loaded user reg");
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get data from loaded reg hive");
            }
            finally
            {
                // userKey is closed before Unload, so no handle from this method stays open into
                // the hive when it is unloaded.
                if (userKey != null)
                {
                    userKey.Close();
                }
                if (!string.IsNullOrWhiteSpace(userHive))
                {
                    userRegistryLoader.Unload(userHive);
                }
            }
            return (false, apps);
        }

        /// <summary>
        /// Asks another process for the current user's uninstall entries, but only when a user is
        /// logged on with a valid session; every failure or empty answer returns null.
        /// </summary>
        private async Task<IEnumerable<Application>> GetUserAppsFromIpcAsync()
        {
            try
            {
                if (helper.IsLoggedOn() && await helper.IsValidUserSessionAsync().ConfigureAwait(false))
                {
                    var ipcAppList = await ipcHelper.DelegateToIpcAsync(new IpcEntity
                        {
                            IpcTypes = IpcTypes.GetInstalledApplicationsForUser,
                            RequestObject = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"
                        })
                        .ConfigureAwait(false);

                    var apps = ipcAppList?.Response?.ToString();
                    if (!string.IsNullOrEmpty(apps))
                    {
                        // The response string is treated as a JSON array of Application; an empty
                        // array is logged and treated like no response.
                        var applicationList = JsonConvert.DeserializeObject<List<Application>>(apps);
                        if (applicationList is not null && applicationList.Any())
                            return applicationList;
                        
                        logger.LogWarning("Ipc response did not contain any application data.");
                    }
                    else
                    {
                        logger.LogError("Ipc response empty.");
                    }
                }
                else
                {
                    logger.LogWarning(
                        "Not collecting Current user apps as active enrolled user session not found.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get user apps from Ipc.");
            }

            return null;
        }
        
        /// <summary>
        /// Reads the ParentKeyName value of the given uninstall entry.
        /// </summary>
        /// <param name="registryKey">The uninstall key holding the entry.</param>
        /// <param name="uuidKey">The name of the entry's subkey.</param>
        /// <returns>The parent key name, or null or empty when none was found.</returns>
        private string DetectParentKeyName(RegistryKey registryKey, string uuidKey)
        {
            // The result stays empty when opening the key or reading the value throws, and becomes
            // null when the value is absent; the caller treats both as no parent.
            string strParentKeyName = string.Empty;
            try
            { 
                using var key = registryManager.OpenSubKey(registryKey, uuidKey, false);
                strParentKeyName = registryManager.GetValue(key, "ParentKeyName")?.ToString();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed detect ParentKeyName for {uuidKey}.", uuidKey);
            }
            return strParentKeyName;
        }

        /// <summary>
        /// For each managed app id missing from the device, reads its ParentKeyName in the HKLM
        /// Uninstall key of this view and drops the unmanaged app whose Identifier matches it.
        /// </summary>
        private void FilterParentKeyName(List<string> managedAppIdsMissing, List<Application> unmanagedApps, RegistryView view)
        {
            try
            {
                using var masterKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var appKey = registryManager.OpenSubKey(masterKey, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);
                foreach (var managedAppRegId in managedAppIdsMissing)
                {
                    string strParentKeyName = DetectParentKeyName(appKey, managedAppRegId);
                    // When no Identifier matches, SingleOrDefault yields null, Remove finds
                    // nothing to drop and nothing is logged; the comparison is ordinal and
                    // case-sensitive.
                    if (!string.IsNullOrEmpty(strParentKeyName) && unmanagedApps.Remove(unmanagedApps.SingleOrDefault(x => x.Identifier.Equals(strParentKeyName))))
                    {
                        logger.LogDebug("Remove app entry with ParentKeyName: {Name}", strParentKeyName);
                    }
                }
            }
            catch (Exception ex)
            {
			    // An exception ends this view's pass early, leaving earlier removals in place.
			    logger.LogError(ex, "Exception in FilterParentKeyName.");
            }
        }
    }
}
