/*
 * Collects enterprise-managed apps from the 64-bit HKLM registry view. GetDmEnterpriseDesktopApps
 * walks four subkey levels under EnterpriseDesktopAppManagement, starting with the SID level. It
 * keeps leaf entries whose Status is 70 and whose ProductCode and ProductVersion are both
 * non-empty. It then drops any entry whose identifier appears among the cached seeded APPS
 * resources. GetEnterpriseAppxPackages reads the tracked resource values for the OMA-DM enrollment
 * and user, takes the last path segment of each as an app ID, and matches those IDs against
 * installed AppX packages to mark each one Installed or Pending. Both methods return a Result, and
 * an exception becomes a failed Result holding whatever was gathered so far.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.ManagedApplicationListSample;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public class DmEnterpriseAppsProvider : IDmEnterpriseAppsProvider
    {
        /// <summary>
        /// Status a leaf MSI entry must have to be reported; entries with any other Status, or with
        /// a Status that is not an int, are skipped.
        /// </summary>
        private const int Installed = 70;
        /// <summary>
        /// Lowercased and matched as a substring of each tracked resource value; only values
        /// containing it count as AppX installations.
        /// </summary>
        private const string EnterpriseModernAppManagementLocUri = "./user/Vendor/MSFT/EnterpriseModernAppManagement/AppInstallation";

        private readonly IRegistryManager registryManager;
        private readonly IAppxPackageProvider appxPackageProvider;
        private readonly IHelper helper;
        private readonly IManageSeededResourcesCache seededResourcesCacheManager;
        private readonly ILogger<DmEnterpriseAppsProvider> logger;

        public DmEnterpriseAppsProvider(IRegistryManager registryManager, IAppxPackageProvider appxPackageProvider, IHelper helper, IManageSeededResourcesCache seededResourcesCacheManager, ILogger<DmEnterpriseAppsProvider> logger)
        {
            this.registryManager = registryManager;
            this.appxPackageProvider = appxPackageProvider;
            this.helper = helper;
            this.seededResourcesCacheManager = seededResourcesCacheManager;
            
            this.logger = logger;
        }

        /// <summary>
        /// A missing base key still gives a successful Result with an empty list. An exception
        /// gives a failed Result holding the apps gathered before the throw, without the seeded
        /// filter or Distinct applied.
        /// </summary>
        public Result<IEnumerable<Application>> GetDmEnterpriseDesktopApps()
        {
            var AllDesktopApps = new List<Application>();
            try
            {
                using (var localMachineRegKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var applicationKey = registryManager.OpenSubKey(localMachineRegKey, @"SOFTWARE\Microsoft\EnterpriseDesktopAppManagement"))
                {
                    // A missing EnterpriseDesktopAppManagement key leaves the list empty, but
                    // control still reaches the seeded-resource step.
                    if (applicationKey != null)
                    {
                        foreach (var sidKeyName in registryManager.GetSubKeyNames(applicationKey))
                        {
                            if (!string.IsNullOrEmpty(sidKeyName))
                            {
                                using (var serviceKey = registryManager.OpenSubKey(applicationKey, sidKeyName))
                                {
                                    foreach (var serviceKeyName in registryManager.GetSubKeyNames(serviceKey))
                                    {
                                        if (!string.IsNullOrEmpty(serviceKeyName))
                                        {
                                            using (var msiAppIdKey = registryManager.OpenSubKey(serviceKey, serviceKeyName))
                                            {
                                                foreach (var msiPPKeyName in registryManager.GetSubKeyNames(msiAppIdKey))
                                                {
                                                    if (!string.IsNullOrEmpty(msiPPKeyName))
                                                    {
                                                        using (var msiPPKey = registryManager.OpenSubKey(msiAppIdKey, msiPPKeyName))
                                                        {
                                                            // The type pattern requires Status to be stored as
                                                            // an int, so a string value that reads 70 fails the
                                                            // test.
                                                            if (registryManager.GetValue(msiPPKey, "Status") is int status && status == Installed)
                                                            {
                                                                var id = (string)registryManager.GetValue(msiPPKey, "ProductCode");
                                                                var version = (string)registryManager.GetValue(msiPPKey, "ProductVersion");

                                                                // Both values must be non-empty; the string casts
                                                                // above throw if either value has another type,
                                                                // which sends control to the catch.
                                                                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(version))
                                                                {
                                                                    AllDesktopApps.Add(new Application
                                                                    {
                                                                        Identifier = id,
                                                                        Version = version,
                                                                    });
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Only cache entries keyed ResourceType.APPS are used; a null cache or no APPS
                // entries returns the registry list unfiltered.
                var dmEnterpriseResources = seededResourcesCacheManager.Retrieve();
                var seededResources = dmEnterpriseResources?.Where(x => x.Key == ResourceType.APPS);
                if (seededResources == null || !seededResources.Any())
                {
                    // Distinct uses Application's default equality comparer, so duplicates
                    // collapse only as far as that equality defines them.
                    return Result.Ok(AllDesktopApps.Distinct());
                }
                
                // An app is removed when its Identifier matches, by case-sensitive Equals, the
                // Identifier of any item under any APPS entry.
                AllDesktopApps.RemoveAll(x => seededResources.Any(y => y.Value.Any(z => z.Identifier.Equals(x.Identifier))));
                return Result.Ok(AllDesktopApps.Distinct());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while reading the registry for DM desktop applications.");
                return Result.Fail<IEnumerable<Application>>(AllDesktopApps);
            }
        }

        /// <summary>
        /// Builds a per-user map from Application to ManagedStatus. A tracked ID that matches
        /// installed AppX packages, ignoring case, yields one Installed entry for each distinct
        /// installed version. A tracked ID with no match yields the tracked entry itself as
        /// Pending. If the provider call fails, the Result is failed and the map is empty.
        /// </summary>
        public Result<IDictionary<Application, ManagedStatus>> GetEnterpriseAppxPackages(string userSid)
        {
            var enterpriseAppIds = new Dictionary<Application, ManagedStatus>();
            try
            {
                // The registry is read before the provider is called, so a registry exception
                // reaches the catch before any installed packages are queried.
                var trackedAppxPackages = GetEnterpriseAppxPackagesFromRegistry(userSid);
                var result = appxPackageProvider.GetAppxPackages(userSid);
                if (result.IsSuccess)
                {
                    // A successful Result whose Value is null is treated as no installed packages,
                    // which makes every tracked ID Pending.
                    var allInstalledAppxPackages = result.Value?.ToList() ?? new List<Application>();
                    foreach (var managedApp in trackedAppxPackages)
                    {
                        // Grouping by Version and taking the first keeps one package per version;
                        // for example, two installed entries at 1.0 and one at 2.0 give two map
                        // entries.
                        var applicationAppxPackages = allInstalledAppxPackages
                            .Where(app => app.Identifier.Equals(managedApp.Identifier, StringComparison.OrdinalIgnoreCase))
                            .GroupBy(app => app.Version)
                            .Select(g => g.First());
                        var isAppInstalled = applicationAppxPackages.Any();

                        if (isAppInstalled)
                        {
                            foreach (var appxPackage in applicationAppxPackages)
                            {
                                // The provider's own objects become the dictionary keys, and the
                                // indexer overwrites rather than throws when an equal key is
                                // already present.
                                appxPackage.ReportedType = ReportedType.MarketPlaceApp;
                                enterpriseAppIds[appxPackage] = ManagedStatus.Installed;
                            }
                        }
                        else
                        {
                            managedApp.ReportedType = ReportedType.MarketPlaceApp;
                            enterpriseAppIds[managedApp] = ManagedStatus.Pending;
                        }
                    }

                    return Result.Ok<IDictionary<Application, ManagedStatus>>(enterpriseAppIds);
                }

                return Result.Fail<IDictionary<Application, ManagedStatus>>(enterpriseAppIds);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while reading the registry for managed Enterprise resource Appx packages.");
                return Result.Fail<IDictionary<Application, ManagedStatus>>(enterpriseAppIds);
            }
        }

        /// <summary>
        /// Reads every value under the tracked key for the enrollment GUID and SID, keeps values
        /// containing the AppX LocURI, and turns each distinct one into an Application that carries
        /// only an Identifier.
        /// </summary>
        private IEnumerable<Application> GetEnterpriseAppxPackagesFromRegistry(string userSid)
        {
            var trackedAppxPackages = new List<Application>();

            var omadmEnrollmentGuid = helper.GetOmadmEnrollmentGuid();
            var enterpriseResourceRegKeyPath =
                $@"SOFTWARE\Microsoft\EnterpriseResourceManager\Tracked\{omadmEnrollmentGuid}\{userSid}\default";

            using (var localMachineRegKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var appxResourcesKey = registryManager.OpenSubKey(localMachineRegKey, enterpriseResourceRegKeyPath))
            {
                // If the built path does not exist, the subkey is null and an empty list is
                // returned.
                if (appxResourcesKey != null)
                {
                    var resourcesLocUris = new List<string>();

                    var valueNames = registryManager.GetValueNames(appxResourcesKey);
                    if (valueNames != null)
                    {
                        foreach (var valueName in valueNames)
                        {
                            // Each value is read with string.Empty as the default, and every value
                            // is collected before filtering.
                            resourcesLocUris.Add(registryManager.GetValue(appxResourcesKey, valueName, string.Empty));
                        }

                        // Both sides are lowercased before Contains, so the prefix may appear
                        // anywhere in the value and in any case.
                        resourcesLocUris = resourcesLocUris.Where(v =>
                                    v.ToLower().Contains(EnterpriseModernAppManagementLocUri.ToLower()))
                                    .ToList();
                    }

                    foreach (var installAppUri in resourcesLocUris.Distinct())
                    {
                        // The ID is the text after the last '/'; for example,
                        // ".../EnterpriseModernAppManagement/AppInstallation/PFN" gives "PFN". A
                        // value ending in '/' gives an empty ID, which is skipped.
                        var appId = installAppUri.Split('/').Last();

                        if (!string.IsNullOrEmpty(appId))
                        {
                            trackedAppxPackages.Add(new Application
                            {
                                Identifier = appId,
                            });
                        }
                    }
                }
            }

            return trackedAppxPackages;
        }
    }
}
