/*
 * Collects installed applications into one inventory list of ApplicationData. Unless one of the
 * load-only flags is set, store packages are read first, either locally or through an IPC query.
 * Their identifiers are adjusted against internal app metadata before they are mapped. Desktop
 * applications from the details provider are always appended afterwards. The combined list is
 * deduplicated by BundleIdentifier, so for a shared identifier the earlier store entry wins.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// To Upload app Data
    /// </summary>
    public class ApplicationDataProvider : IApplicationDataProvider
    {
        /// <summary>
        /// App Source
        /// </summary>
        private const string UnmanagedAppSource = "LANVAREN_WINDOWS_PROTECTION_AGENT";
        private readonly IApplicationDetailsProvider _applicationDetailsProvider;
        private readonly IAppxPackageProvider _appxPackageProvider;
        private readonly IAppMetadataProvider appMetadataProvider;
        private readonly IIpcHelper _ipcHelper;
        private readonly ILogger<ApplicationDataProvider> _logger;

        /// <summary>
        /// ApplicationDataProvider Construct 
        /// </summary>
        /// <param name="applicationDetailsProvider"></param>
        /// <param name="appxPackageProvider"></param>
        /// <param name="appMetadataProvider"></param>
        /// <param name="ipcHelper"></param>
        /// <param name="logger"></param>
        public ApplicationDataProvider(IApplicationDetailsProvider applicationDetailsProvider,
            IAppxPackageProvider appxPackageProvider,
            IAppMetadataProvider appMetadataProvider,
            IIpcHelper ipcHelper,
            ILogger<ApplicationDataProvider> logger)
        {
            _applicationDetailsProvider = applicationDetailsProvider;
            _appxPackageProvider = appxPackageProvider;
            this.appMetadataProvider = appMetadataProvider;
            this._ipcHelper = ipcHelper;
            _logger = logger;
        }

        /// <summary>
        /// Get User/Device/Appx application list
        /// </summary>
        /// <param name="userSid"></param>
        /// <param name="loadOnlyDeviceApplications"></param>
        /// <param name="includeSystemApps"></param>
        /// <param name="includeWithoutDisplayName"></param>
        /// <param name="queryExtendedDetails">Flag to enable extended appx package query via IPC</param>
        public async Task<IEnumerable<ApplicationData>> GetApplicationsAsync(string userSid, bool loadOnlyDeviceApplications = false, bool includeSystemApps = false, bool includeWithoutDisplayName = false, bool queryExtendedDetails = false, bool loadOnlyHubTargetedApps = false, bool isUasSample = false)
        {
            // Create a new list to hold the combined results
            List<ApplicationData> applicationList = new List<ApplicationData>();

            // Get appx packages if we are not filtering on device applications and hub applications
            if (!loadOnlyDeviceApplications && !loadOnlyHubTargetedApps)
            {
                Result<IEnumerable<Application>> appResult;
                
                // The extended query goes through IPC to another process; otherwise packages are
                // read directly by the local provider.
                if (queryExtendedDetails)
                {
                    appResult = await this.GetAppxPackagesViaIpcAsync(userSid).ConfigureAwait(false);
                }
                else
                {
                    appResult = _appxPackageProvider.GetAppxPackages(userSid);
                }

                _logger.LogDebug("Appx apps found for user : {UserSid}, result : {Result}, value : {@Value}, extended: {Extended}", userSid, appResult.IsSuccess, appResult.Value, queryExtendedDetails);

                // A failed or empty package result skips both the metadata step and the store
                // mapping, but desktop applications are still gathered.
                if (appResult.IsSuccess && appResult.Value.Any())
                {
                    var metadata = await this.appMetadataProvider.GetAppMetaDataAsync().ConfigureAwait(false);
                    // Only metadata entries whose source type is Internal, compared without regard
                    // to case, take part in the identifier rewrite.
                    var fromMetadata = metadata.Where(x => x.ApplicationSourceType != null && x.ApplicationSourceType.Equals("Internal", StringComparison.OrdinalIgnoreCase));
                    foreach (var eachApp in fromMetadata)
                    {
                        // Matches the first package whose identifier is the PackageId or starts with
                        // the PackageId and "_", ignoring case, and whose version is exactly equal. For example,
                        // identifier Pkg.A_1.0_x64 with PackageId pkg.a and equal versions becomes
                        // Pkg.A. That shorter value then feeds BundleIdentifier, BuildVersion and
                        // the dedup key.
                        var appData = appResult.Value.FirstOrDefault(m => (m.Identifier.Equals(eachApp.PackageId, StringComparison.OrdinalIgnoreCase) || m.Identifier.StartsWith(eachApp.PackageId + "_", StringComparison.OrdinalIgnoreCase)) && m.Version == eachApp.Version);
                        if (appData != null)
                        {
                            appData.Identifier = eachApp.PackageId;
                        }
                    }

                    applicationList.AddRange(appResult.Value.Select(appx => new ApplicationData
                    {
                        Name = string.IsNullOrWhiteSpace(appx.DisplayName) ? appx.Name : appx.DisplayName,
                        Version = appx.Version,
                        BundleIdentifier = appx.Identifier,
                        IsDeviceScope = false,
                        Source = UnmanagedAppSource,
                        IsInstalled = true,
                        BuildVersion = appx.Identifier,
                        InstalledLanguage = appx.InstalledLanguage,
                        InstalledLocation = appx.InstalledLocation,
                        InstalledDate = appx.InstalledDate,
                        ReportedPublisher = appx.ReportedPublisher,
                        DistributorId = appx.PublisherId,
                        Type = ReportedType.Appx,
                        IsSystemApp = appx.IsSystemApp,
                        UnInstallString = appx.UnInstallString
                    }));
                }
            }

            // The load-only and include flags are passed through, so the details provider decides
            // which desktop applications are returned.
            var applicationDetailsList = await _applicationDetailsProvider.GetApplicationListDetailsAsync(
                    userSid,
                    loadOnlyDeviceApplications,
                    includeSystemApps,
                    includeWithoutDisplayName)
                .ConfigureAwait(false);

            applicationList.AddRange(applicationDetailsList.Select(application => new ApplicationData
            {
                Name = isUasSample ? application.Name : application.Name?.ToLowerInvariant(),
                Source = UnmanagedAppSource,
                Version = application.Version,
                BundleIdentifier = application.ProductKey,
                IsDeviceScope = !application.UserUuid.HasValue,
                IsInstalled = true,
                AppSize = application.AppSize,
                BuildVersion = application.ProductKey,
                ArchitectureType = application.ArchitectureType,
                DynamicSize = application.DynamicSize,
                InstalledLanguage = application.InstalledLanguage,
                InstalledLocation = application.InstalledLocation,
                InstalledDate = application.InstalledDate?.ToIsoUtcFromYyyyMMdd() ?? string.Empty,
                IsSystemApp = application.IsSystemApp,
                QuietUninstallString = application.QuietUninstallString,
                UnInstallString = application.UnInstallString,
                ReportedPublisher = application.ReportedPublisher,
                DistributorId = application.PublisherId,
                Type = ReportedType.Exe,
            }));

            // Deduplicate the list before returning
            return applicationList.GroupBy(x => x.BundleIdentifier).Select(group => group.First());
			}

        /// <summary>
        /// Never throws to its caller: null or failed IPC responses and any exception all become a
        /// failed Result carrying an empty list.
        /// </summary>
        private async Task<Result<IEnumerable<Application>>> GetAppxPackagesViaIpcAsync(string userSid)
        {
            try
            {
                IpcEntity ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.AppxPackagesQuery,
                    RequestObject = userSid
                };

                var ipcResponse = await this._ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);

                if (ipcResponse != null && !ipcResponse.IsFailed && ipcResponse.Response != null)
                {
                    // A response that is already a typed list is used directly; any other object
                    // is turned into text and parsed as JSON.
                    if (ipcResponse.Response is IEnumerable<Application> appList)
                    {
                        return Result.Ok(appList);
                    }

                    // Try to deserialize if it's a string
                    var deserializedApps = JsonConvert.DeserializeObject<IEnumerable<Application>>(ipcResponse.Response.ToString());
                    return Result.Ok(deserializedApps);
                }

                this._logger.LogWarning("IPC call failed or returned null response for extended appx packages. UserSid: {UserSid}", userSid);
                return Result.Fail<IEnumerable<Application>>(new List<Application>());
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Exception occurred while getting extended appx packages via IPC for user {UserSid}", userSid);
                return Result.Fail<IEnumerable<Application>>(new List<Application>());
            }
        }
    }
}
