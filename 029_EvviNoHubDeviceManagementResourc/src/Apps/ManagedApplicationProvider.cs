/*
 * Gathers every app the device manages into one list of ManagedApp entries, and answers status
 * queries for a single app. GetAppsAsync merges two groups. The first comes from the application
 * helper's store, filtered by user and stage, mapped to ApplicationDetail and stripped of
 * dependency packages. The second holds enterprise desktop apps, Office apps and enterprise Appx
 * packages matched against stored app metadata. Each merged entry then gets a build version read
 * from a registry deployment manifest, plus a metadata UUID and name. Both status lookups reuse
 * the same validity check and mapping as the full list, and the public methods log exceptions and
 * return a failure, null or an empty sequence instead of throwing.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.ManagedApplicationListSample;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Providers apps managed by SFD client
    /// </summary>
    public class ManagedApplicationProvider : IManagedApplicationProvider
    {
        /// <summary>
        /// Source label given to enterprise desktop apps, Office apps and Appx packages matched to
        /// stored metadata; apps built from the application helper's store get
        /// OmadmManagedAppSource instead.
        /// </summary>
        private const string SfdManagedAppSource = "MDM";
        /// <summary>
        /// Compared case-insensitively with ApplicationDetail.LastAction to tell a pending removal
        /// apart from a managed install when an installed app is still mid-flow.
        /// </summary>
        private const string UninstallAction = "Uninstall";
        private const string OmadmManagedAppSource = "WINDOWS_APP_DEPLOYMENT";
        private const string DeploymentManifestValueName = "DeploymentManifestXML";
        /// <summary>
        /// Registry path under LocalMachine, with the product code substituted for {0}, holding
        /// each app's manifest; GetBuildVersion reads DeploymentManifestValueName from it.
        /// </summary>
        private const string AppManifestPath = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\AppManifests\{0}";
        /// <summary>
        /// Local names searched in the manifest XML, so namespace prefixes on the Identity element
        /// and Id attribute don't affect the match.
        /// </summary>
        private const string IdentityTag = "Identity";
        private const string IdAttribute = "Id";
        private readonly IHelper helper;
        private readonly IDmEnterpriseAppsProvider enterpriseAppsProvider;
        private readonly IAppMetadataProvider appMetadataProvider;
        private readonly ILogger<ManagedApplicationProvider> logger;
        private readonly IAppDependencyProvider appDependencyProvider;
        private readonly IOfficeAppsProvider officeAppsProvider;
        private readonly IRegistryManager registryManager;
        private readonly IApplicationHelper applicationHelper;
        private readonly ISfdUtility sfdUtility;

        /// <summary>
        /// All collaborators are injected and only stored, so the provider holds no state of its
        /// own between calls.
        /// </summary>
        public ManagedApplicationProvider(
            IHelper helper,
            IDmEnterpriseAppsProvider enterpriseAppsProvider,
            IAppMetadataProvider appMetadataProvider,
            ILogger<ManagedApplicationProvider> logger,
            IAppDependencyProvider appDependencyProvider,
            IOfficeAppsProvider officeAppsProvider,
            IRegistryManager registryManager,
            IApplicationHelper applicationHelper,
            ISfdUtility sfdUtility)
        {
            this.helper = helper;
            this.enterpriseAppsProvider = enterpriseAppsProvider;
            this.appMetadataProvider = appMetadataProvider;
            this.logger = logger;
            this.appDependencyProvider = appDependencyProvider;
            this.officeAppsProvider = officeAppsProvider;
            this.registryManager = registryManager;
            this.applicationHelper = applicationHelper;
            this.sfdUtility = sfdUtility;
        }

        /// <inheritdoc />
        public async Task<Result<IList<ManagedApp>>> GetAppsAsync(
            string userSid,
            bool loadOnlyDeviceApps = false,
            bool includeNotInstalledApps = false,
            bool loadOnlyHubTargetedApps = false)
        {
            try
            {
                var applicationDetails = new List<ManagedApp>();
                // Store-backed apps are always loaded; the other sources are skipped only when
                // loadOnlyHubTargetedApps is set.
                var sfdApps = await GetSfdManagedAppsAsync(userSid, loadOnlyDeviceApps, includeNotInstalledApps)
                    .ConfigureAwait(false);
                Result<IEnumerable<ManagedApp>> apps;
                if (loadOnlyHubTargetedApps)
                {
                    // Stands in for the non-store sources as an empty success, so the failure
                    // check below only reflects the store-backed query.
                    apps = Result.Ok(new List<ManagedApp>().AsEnumerable());
                }
                else
                {
                    apps = await GetNonSfdManagedAppsAsync(userSid, loadOnlyDeviceApps, includeNotInstalledApps)
                        .ConfigureAwait(false);
                }

                // A failure from either source discards everything, so callers never get a partial
                // list mixing one source's apps with nothing from the other.
                if (sfdApps.IsFailure || apps.IsFailure)
                {
                    return Result.Fail(Enumerable.Empty<ManagedApp>().ToList() as IList<ManagedApp>);
                }

                if (sfdApps.IsSuccess)
                {
                    applicationDetails.AddRange(sfdApps.Value);
                }

                if (apps.IsSuccess)
                {
                    applicationDetails.AddRange(apps.Value);
                }

                // Metadata is fetched once and searched per app instead of queried per app.
                var appMetadataList = await appMetadataProvider.GetAppMetaDataAsync().ConfigureAwait(false);
                applicationDetails.ForEach(app =>
                {
                    // Office entries carry no ProductCode, so their BundleIdentifier keys the
                    // manifest lookup instead. This build version overwrites the product code
                    // BuildManagedAppAsync placed in BuildVersion.
                    string targetProductCode = string.IsNullOrEmpty(app.ProductCode) ? app.BundleIdentifier : app.ProductCode;
                    app.BuildVersion = GetBuildVersion(targetProductCode);
                    // Matches on both package id and version, case-insensitively. Metadata for
                    // "1.0" won't enrich an app reporting "1.1", and appMetadataList being null
                    // just skips enrichment.
                    AppMetadataModel appMetadata = appMetadataList?.FirstOrDefault(x => string.Equals(x.PackageId, app.BundleIdentifier, StringComparison.OrdinalIgnoreCase) && string.Equals(x.Version, app.Version, StringComparison.OrdinalIgnoreCase));
                    if (appMetadata != null)
                    {
                        // Overwrites any UUID already set; an unparseable UUID in the matched
                        // metadata resets it to Guid.Empty.
                        app.ApplicationUuid = Guid.TryParse(appMetadata.ApplicationUuId, out var guid) ? guid : Guid.Empty;
                        // A name already set by a source wins, and the metadata name fills only
                        // blanks, with null mapped to an empty string.
                        if (string.IsNullOrEmpty(app.Name))
                        {
                            app.Name = string.IsNullOrEmpty(appMetadata.Name) ? string.Empty : appMetadata.Name;
                        }
                    }
                });
                logger.LogDebug("ManagedApps: {@applicationDetails}.", applicationDetails);
                return Result.Ok<IList<ManagedApp>>(applicationDetails);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occured while trying to get the application details.");
                // Any exception, including one from the registry or metadata reads, yields a
                // failed result with an empty list instead of propagating.
                return Result.Fail(Enumerable.Empty<ManagedApp>().ToList() as IList<ManagedApp>);
            }
        }

        /// <inheritdoc />
        public async Task<ApplicationDetail> GetAppStatusByProductCodeAsync(string id)
        {
            try
            {
                // The current user's SID decides both which user-scoped record is returned and
                // whether it may be reported.
                var userSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                var applicationData = await applicationHelper.GetUserOrSystemApplicationAsync(id, userSid)
                    .ConfigureAwait(false);
                if (applicationData == null)
                {
                    return null;
                }

                logger.LogDebug("The application details are {@ApplicationData}", applicationData);
                var stageBasedFlowEnabled = sfdUtility.IsStageBasedFlowEnabled();
                // Records for another user, or with neither a positive stage (when stage flow is
                // on) nor a last status, are treated as not found.
                if (!IsApplicationDataValid(applicationData, userSid, stageBasedFlowEnabled))
                {
                    return null;
                }

                // MapApplicationData returns null for an empty product code or a mapping
                // exception. A user-scoped app whose UserId differs from the current SID also
                // yields null, so only the caller's own or device-wide apps are reported.
                var applicationDetail = MapApplicationData(applicationData);
                return applicationDetail?.UserApp == true &&
                       !string.Equals(userSid, applicationData.UserId, StringComparison.OrdinalIgnoreCase)
                    ? null
                    : applicationDetail;
            }
            catch (Exception ex)
            {
                logger.LogError(
                    ex,
                    "Exception occured while querying application status for app with {ProductCode}",
                    id);
                // Null here means both "not found" and "failed"; only the log tells them apart.
                return null;
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<ApplicationDetail>> GetAppStatusByUpgradeCodeAsync(string id)
        {
            try
            {
                var userSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                var applications = await applicationHelper.GetAllAppsAsync(userSid).ConfigureAwait(false);
                // An empty store returns null rather than an empty sequence, unlike the exception
                // path below.
                if (applications == null || !applications.Any())
                {
                    return null;
                }

                var stageBasedFlowEnabled = sfdUtility.IsStageBasedFlowEnabled();
                // The upgrade-code match is case-insensitive, and several product codes can share
                // one upgrade code, so each valid match becomes its own ApplicationDetail.
                return applications
                    .Where(a =>
                        IsApplicationDataValid(a, userSid, stageBasedFlowEnabled) &&
                        string.Equals(a.UpgradeCode, id, StringComparison.OrdinalIgnoreCase))
                    .Select(MapApplicationData)
                    .ToList()
                    .Where(x => x != null);
            }
            catch (Exception ex)
            {
                logger.LogError(
                    ex,
                    "Exception occured while trying to get application status for upgrade code {UpgradeCode}",
                    id);
                // On exception an empty sequence is returned, so callers must handle both null and
                // empty.
                return Enumerable.Empty<ApplicationDetail>();
            }
        }

        /// <summary>
        /// Turns a mapped status into the reported one, combining it with whether the app is
        /// installed. For example, Managed with IsInstalled false becomes MDMRemoved. Installing
        /// with IsInstalled true becomes Managed, or PendingRemoval if LastAction is Uninstall.
        /// Unknown and unlisted values become AwaitingInstallOnDevice.
        /// </summary>
        private static ApplicationStatusReason MapManagedStatus(ApplicationDetail app)
        {
            switch (app.StatusReason)
            {
                case ApplicationStatusReason.Unknown:
                    return ApplicationStatusReason.AwaitingInstallOnDevice;
                case ApplicationStatusReason.Managed:
                    return app.IsInstalled ? ApplicationStatusReason.Managed : ApplicationStatusReason.MDMRemoved;
                case ApplicationStatusReason.Failed:
                case ApplicationStatusReason.UserInstalledApp:
                case ApplicationStatusReason.DownloadFailed:
                case ApplicationStatusReason.FinalDetectionFailed:
                case ApplicationStatusReason.DeviceEligibilityCheckFailed:
                case ApplicationStatusReason.ExecutionFailed:
                case ApplicationStatusReason.DependentAppValidationFailed:
                case ApplicationStatusReason.PartiallyInstalled:
                case ApplicationStatusReason.DownloadScheduled:
                case ApplicationStatusReason.InstallScheduled:
                    // Terminal or scheduled states are reported unchanged, whatever the install
                    // flag says.
                    return app.StatusReason;
                case ApplicationStatusReason.Installing:
                case ApplicationStatusReason.ManagedButUninstalled:
                case ApplicationStatusReason.DownloadInProgress:
                case ApplicationStatusReason.CheckingDeviceEligibility:
                case ApplicationStatusReason.ValidatingDependentApps:
                case ApplicationStatusReason.PendingReboot:
                case ApplicationStatusReason.AppInstallDeferred:
                    // For in-flight states, an app already detected as installed is reported by
                    // its settled state instead of its progress state.
                    if (app.IsInstalled)
                    {
                        return string.Equals(app.LastAction, UninstallAction, StringComparison.OrdinalIgnoreCase)
                            ? ApplicationStatusReason.PendingRemoval
                            : ApplicationStatusReason.Managed;
                    }

                    return app.StatusReason;
                default:
                    return ApplicationStatusReason.AwaitingInstallOnDevice;
            }
        }

        /// <summary>
        /// Shared gate for every store-backed query. A null record is rejected. A record with a
        /// UserId must belong to userSid (case-insensitive), while an empty UserId marks a device
        /// app that passes for any user.
        /// </summary>
        private static bool IsApplicationDataValid(
            HubApi.Apps.ApplicationData application,
            string userSid,
            bool isStageBasedFlowEnabled)
        {
            if (application == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(application.UserId) &&
                !string.Equals(userSid, application.UserId, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The record also needs a reported outcome: a positive Stage when stage-based flow is
            // on, or else a non-null last status. A record with Stage 0 and no LastResult is
            // dropped.
            return (isStageBasedFlowEnabled && application.Stage > 0) || application.LastResult?.LastStatus != null;
        }

        /// <summary>
        /// Gets all the managed nonSfd apps.
        /// </summary>
        /// <param name="userSid">user sid .</param>
        /// <param name="loadOnlyDeviceApps">Indicates if only device apps to be loaded.</param>
        /// <param name="includeNotInstalledApps">Indicates if not installed apps to be loaded</param>
        /// <returns>result value of result object containing the ManagedApps.</returns>
        private async Task<Result<IEnumerable<ManagedApp>>> GetNonSfdManagedAppsAsync(
            string userSid,
            bool loadOnlyDeviceApps = false,
            bool includeNotInstalledApps = false)
        {
            var applicationDetails = new List<ManagedApp>();
            // Both sources are read synchronously and checked before any Appx work, so a failure
            // in either returns early without touching metadata.
            var enterpriseDesktopApps = enterpriseAppsProvider.GetDmEnterpriseDesktopApps();
            var officeApps = officeAppsProvider.GetOfficeApps();

            if (enterpriseDesktopApps.IsFailure || officeApps.IsFailure)
            {
                return Result.Fail(Enumerable.Empty<ManagedApp>().ToList() as IEnumerable<ManagedApp>);
            }

            // Appx packages are built per user (IsDeviceScope false), so they are skipped when
            // only device apps are requested.
            if (!loadOnlyDeviceApps)
            {
                var managedAppxPackages = await GetManagedAppxPackagesAsync(userSid, includeNotInstalledApps).ConfigureAwait(false);
                // GetManagedAppxPackagesAsync always returns success, logging and returning empty
                // on its own errors, so an Appx problem never fails the whole list.
                if (managedAppxPackages.IsFailure)
                {
                    return Result.Fail(Enumerable.Empty<ManagedApp>().ToList() as IEnumerable<ManagedApp>);
                }

                if (managedAppxPackages.IsSuccess)
                {
                    applicationDetails.AddRange(managedAppxPackages.Value);
                }
            }

            if (enterpriseDesktopApps.IsSuccess)
            {
                foreach (var app in enterpriseDesktopApps.Value)
                {
                    // Metadata is fetched per desktop app by its identifier, one awaited call
                    // each. A miss still adds the app, with empty package id, source type and name
                    // and Guid.Empty, and logs a warning afterwards.
                    var appMetadata =
                        await appMetadataProvider.GetInternalAppMetaDataAsync(app.Identifier).ConfigureAwait(false);
                    applicationDetails.Add(
                        new ManagedApp
                        {
                            ProductCode = app.Identifier,
                            Version = app.Version,
                            BundleIdentifier = appMetadata?.PackageId ?? string.Empty,
                            ApplicationSourceType = appMetadata?.ApplicationSourceType ?? string.Empty,
                            Status = ApplicationStatusReason.Managed.ToString(),
                            Source = SfdManagedAppSource,
                            Name = appMetadata?.Name ?? string.Empty,
                            IsInstalled = true,
                            AppDeploymentVersionUuid = appMetadata?.AppDeploymentVersionUuid,
                            ApplicationUuid = Guid.TryParse(appMetadata?.ApplicationUuId, out var appGuid)
                                ? appGuid
                                : Guid.Empty
                        });
                    if (appMetadata == null)
                    {
                        logger.LogWarning(
                            "Failed to obtain packageId and applicationSourceType for the app with product code {ProductCode}",
                            app.Identifier);
                    }
                }
            }

            if (officeApps.IsSuccess)
            {
                // Office apps are known only by an app UUID, so their package id, version and name
                // come entirely from the metadata found for that UUID.
                foreach (var app in officeApps.Value)
                {
                    applicationDetails.Add(
                        await BuildManagedAppFromAppUuidAsync(app.Identifier).ConfigureAwait(false));
                }
            }

            // The null filter is lazy, running when GetAppsAsync adds the range.
            return Result.Ok(applicationDetails.Where(x => x != null));
        }

        /// <summary>
        /// Gets all the managed Sfd apps.
        /// </summary>
        /// <param name="userSid">user sid .</param>
        /// <param name="loadOnlyDeviceApps">Indicates if only device apps to be loaded.</param>
        /// <param name="includeNotInstalledApps">Indicates if not installed apps to be loaded</param>
        /// <returns>result value of result object containing the ManagedApps.</returns>
        private async Task<Result<IList<ManagedApp>>> GetSfdManagedAppsAsync(
            string userSid,
            bool loadOnlyDeviceApps = false,
            bool includeNotInstalledApps = false)
        {
            var managedSfdApps = new List<ManagedApp>();
            // Store records come back for the given SID. An empty or null set is a successful
            // empty list, not a failure, so GetAppsAsync still merges the other sources.
            var applicationDetails = await applicationHelper.GetAllAppsAsync(userSid).ConfigureAwait(false);
            if (applicationDetails == null || !applicationDetails.Any())
            {
                logger.LogInformation("No apps were returned by sfd , userSid : {userSid}", userSid);
                return Result.Ok(new List<ManagedApp>() as IList<ManagedApp>);
            }

            var stageBasedFlowEnabled = sfdUtility.IsStageBasedFlowEnabled();
            // The query is lazy until one of the ToList calls below. Records failing validity, or
            // mapping to null or an empty Id, never reach dependency filtering or metadata saving.
            IEnumerable<ApplicationDetail> applications = applicationDetails
                .Where(a => IsApplicationDataValid(a, userSid, stageBasedFlowEnabled))
                .Select(MapApplicationData)
                .Where(x => x != null && !string.IsNullOrEmpty(x.Id));

            if (loadOnlyDeviceApps)
            {
                // ToList materializes the device-only subset so later passes don't rerun the
                // mapping and filters.
                applications = applications.Where(x => !x.UserApp).ToList();
            }

            var dependencyItems = await appDependencyProvider.GetAllDependenciesAsync().ConfigureAwait(false);
            // Dependency ids come from every raw record's Dependencies, including records that
            // failed validity, combined with the dependency table entries.
            var appDependencies = applicationDetails
                .Where(app => app != null)
                .SelectMany(app => app.Dependencies ?? Enumerable.Empty<string>());

            var dependencyTableEntries = dependencyItems
                ?.Where(x => x != null)
                .Select(x => x.DependencyId);

            // A null result from the dependency provider leaves the table part empty, so only
            // record-declared dependencies apply.
            dependencyTableEntries ??= Enumerable.Empty<string>();
            var dependencies = appDependencies.Concat(dependencyTableEntries);

            // Empty ids are dropped and matching ignores case, so a product code listed as a
            // dependency in any casing hides that app.
            var dependencyList = new HashSet<string>(
                dependencies.Where(dependencyId => !string.IsNullOrEmpty(dependencyId)),
                StringComparer.OrdinalIgnoreCase);

            if (dependencyList.Any())
            {
                logger.LogDebug(
                    "Excluding dependencies {DependencyList}",
                    string.Join(",", dependencyList));
                applications = applications.Where(x => !dependencyList.Contains(x.Id)).ToList();
            }

            // Metadata is saved for every remaining app, installed or not, before the install
            // filter below. The upgrade code is stored as the package id and the product code as
            // ProductCode, under a fixed target string.
            await appMetadataProvider.SaveAppMetaDataAsync(applications.Select(app => new AppMetadataModel
                {
                    PackageId = app.UpgradeCode,
                    Version = app.Version,
                    ProductCode = app.Id,
                    Target = "com.lanvaren.appdeployment"
                }).ToList())
                .ConfigureAwait(false);
            // Not-installed apps are built only when includeNotInstalledApps is set. With it
            // false, an app with IsInstalled false is left out of the list, though its metadata
            // was already saved above.
            foreach (var appDetail in applications.Where(y => y.IsInstalled || includeNotInstalledApps))
            {
                managedSfdApps.Add(await BuildManagedAppAsync(appDetail).ConfigureAwait(false));
            }

            return Result.Ok(managedSfdApps as IList<ManagedApp>);
        }

        /// <summary>
        /// Build ManagedApp entity from ApplicationDetail
        /// </summary>
        /// <param name="appDetail"> The app detail <see cref="ApplicationDetail "/></param>
        /// <returns> The <see cref="Task<ManagedApp>"/> object.</returns>
        private async Task<ManagedApp> BuildManagedAppAsync(ApplicationDetail appDetail)
        {
            // Lookup is by product code when one exists, otherwise by upgrade code and version.
            var appMetadata = !string.IsNullOrEmpty(appDetail.Id)
                ? await appMetadataProvider.GetInternalAppMetaDataAsync(appDetail.Id).ConfigureAwait(false)
                : await appMetadataProvider.GetAppMetaDataAsync(appDetail.UpgradeCode, appDetail.Version)
                    .ConfigureAwait(false);
            var statusReason = MapManagedStatus(appDetail);
            var managedApp = new ManagedApp
            {
                ProductCode = appDetail.Id,
                Version = appDetail.Version,
                BundleIdentifier = appDetail.UpgradeCode,
                Status = statusReason == ApplicationStatusReason.AwaitingInstallOnDevice
                    ? "Queued"
                    : statusReason.ToString(),
                AppDeploymentVersionUuid = appDetail.AppDeploymentVersionUuid,
                IsDeviceScope = !appDetail.UserApp,
                ApplicationSourceType = appMetadata?.ApplicationSourceType ?? string.Empty,
                Source = OmadmManagedAppSource,
                IsInstalled = appDetail.IsInstalled,
                ApplicationUuid = Guid.TryParse(appMetadata?.ApplicationUuId, out var guid) ? guid : Guid.Empty,
                Name = appDetail.Name,
                BuildVersion = appDetail.Id,
                Type = ReportedType.MsiOrExe,
            };

            return managedApp;
        }

        /// <summary>
        /// Gets all the managed Appx packages.
        /// </summary>
        /// <param name="userSid">user sid .</param>
        /// <param name="includeNotInstalledApps">Indicates if not installed apps to be loaded</param>
        /// <returns>result value of result object containing the ManagedApps.</returns>
        private async Task<Result<IEnumerable<ManagedApp>>> GetManagedAppxPackagesAsync(
            string userSid,
            bool includeNotInstalledApps = false)
        {
            try
            {
                var enterpriseAppxPackages = enterpriseAppsProvider.GetEnterpriseAppxPackages(userSid);
                var apps = new List<ManagedApp>();

                // A failed query or zero packages falls through to the empty success at the end.
                if (enterpriseAppxPackages.IsSuccess && enterpriseAppxPackages.Value.Any())
                {
                    // Each dictionary entry pairs a package identity with its status; the status
                    // is kept as a string and parsed back below for comparison.
                    var managedApps = enterpriseAppxPackages.Value
                        .Select(x => new ManagedApp
                        {
                            ProductCode = x.Key.Identifier,
                            Version = x.Key.Version,
                            BundleIdentifier = x.Key.Identifier,
                            Status = x.Value.ToString(),
                            IsDeviceScope = false,
                            Type = ReportedType.Appx
                        }).ToList();
                    // All metadata is loaded once. A null result throws in the Where below, which
                    // the catch turns into an empty success.
                    var metadata = await appMetadataProvider.GetAppMetaDataAsync().ConfigureAwait(false);
                    var internalAppMetadata = metadata
                        .Where(x => !string.IsNullOrEmpty(x.ApplicationSourceType) && x.ApplicationSourceType.Equals(
                            "Internal",
                            StringComparison.OrdinalIgnoreCase));
                    var externalAppMetadata = metadata
                        .Where(x =>
                            !string.IsNullOrEmpty(x.ApplicationSourceType) &&
                            x.ApplicationSourceType.Equals("External", StringComparison.OrdinalIgnoreCase));
                    // Without internal or external metadata, no Appx package is reported, even
                    // though packages were found.
                    if (internalAppMetadata.Any() || externalAppMetadata.Any())
                    {
                        logger.LogDebug(
                            "AppMetadata: {@internalAppMetadata}. {@externalAppMetadata}",
                            internalAppMetadata,
                            externalAppMetadata);
                        foreach (var managedApp in managedApps)
                        {
                            foreach (var appMetadataModel in internalAppMetadata)
                            {
                                // Status strings that don't parse as ApplicationStatusReason count
                                // as Unknown, so they can only take the not-installed branch.
                                var applicationStatusReason = Enum.TryParse(managedApp.Status, out ApplicationStatusReason parsedStatus)
                                    ? parsedStatus
                                    : ApplicationStatusReason.Unknown;
                                if (managedApp.ProductCode.Split('_')[0].ToLowerInvariant() ==
                                    appMetadataModel.PackageId.ToLowerInvariant()
                                    && string.Compare(
                                        managedApp.Version,
                                        appMetadataModel.Version,
                                        ignoreCase: true) == 0
                                    && applicationStatusReason == ApplicationStatusReason.Managed)
                                {
                                    // A new entry is built from the metadata rather than the
                                    // package, so the reported identity is the metadata package
                                    // id, not the full package name.
                                    apps.Add(new ManagedApp
                                    {
                                        ProductCode = appMetadataModel.PackageId,
                                        Version = appMetadataModel.Version,
                                        BundleIdentifier = appMetadataModel.PackageId,
                                        Status = ApplicationStatusReason.Managed.ToString(),
                                        AppDeploymentVersionUuid = appMetadataModel.AppDeploymentVersionUuid,
                                        IsDeviceScope = false,
                                        ApplicationSourceType = appMetadataModel.ApplicationSourceType,
                                        Source = SfdManagedAppSource,
                                        Name = appMetadataModel.Name,
                                        IsInstalled = true,
                                        ApplicationUuid = Guid.TryParse(appMetadataModel.ApplicationUuId, out var guid) ? guid : Guid.Empty,
                                        Type = managedApp.Type
                                    });
                                }
                                else if (includeNotInstalledApps &&
                                    managedApp.ProductCode.Split('_')[0].ToLowerInvariant() ==
                                    appMetadataModel.PackageId.ToLowerInvariant() &&
                                    applicationStatusReason != ApplicationStatusReason.Managed)
                                {
                                    apps.Add(new ManagedApp()
                                    {
                                        ProductCode = appMetadataModel.PackageId,
                                        Version = appMetadataModel.Version,
                                        BundleIdentifier = appMetadataModel.PackageId,
                                        Status = managedApp.Status,
                                        AppDeploymentVersionUuid = appMetadataModel.AppDeploymentVersionUuid,
                                        IsDeviceScope = false,
                                        ApplicationSourceType = appMetadataModel.ApplicationSourceType,
                                        Name = appMetadataModel.Name,
                                        IsInstalled = false,
                                        ApplicationUuid = Guid.TryParse(appMetadataModel.ApplicationUuId, out var guid) ? guid : Guid.Empty,
                                        Type = managedApp.Type
                                    });
                                }
                            }

                            foreach (var appMetadataModel in externalAppMetadata)
                            {
                                // External metadata must equal the whole product code, ignoring
                                // case, not just its first segment.
                                if (managedApp.ProductCode.ToLowerInvariant() ==
                                    appMetadataModel.PackageId.ToLowerInvariant())
                                {
                                    // Unlike the internal branch, the package entry itself is
                                    // updated and added, keeping the package's own version and
                                    // status.
                                    managedApp.ApplicationSourceType = appMetadataModel.ApplicationSourceType;
                                    managedApp.Source = SfdManagedAppSource;
                                    managedApp.Name = appMetadataModel.Name;
                                    managedApp.IsInstalled = true;
                                    managedApp.ApplicationUuid =
                                        Guid.TryParse(appMetadataModel.ApplicationUuId, out var guid) ? guid : Guid.Empty;
                                    managedApp.AppDeploymentVersionUuid =
                                        appMetadataModel.AppDeploymentVersionUuid;
                                    apps.Add(managedApp);
                                }
                            }
                        }
                    }

                    logger.LogDebug("ManagedAppxPackages: {@managedAppxPackages}.", apps);
                    return Result.Ok(apps as IEnumerable<ManagedApp>);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as an empty success, so Appx problems never fail
                // the caller.
                logger.LogError(ex, "Failed to obtain managed appx packages");
            }

            return Result.Ok(Enumerable.Empty<ManagedApp>());
        }

        /// <summary>
        /// Gets the packageId and version for the Office app with <paramref name="appUuid"/> and returns them.
        /// </summary>
        /// <param name="appUuid">The app Uuid for which to query the app metadata.</param>
        /// <returns>The app metadata. Tuple with 4 values [PackageId, Version, ApplicationSourceType, Name].</returns>
        private async Task<(string, string, string, string)> GetPackageIdentifierAndVersionAndApplicationSourceTypeByAppUuidAsync(string appUuid)
        {
            // A non-GUID app UUID gets the same fallback as a metadata miss: empty strings and a
            // null version.
            if (!Guid.TryParse(appUuid, out var guid))
            {
                return (string.Empty, null, string.Empty, string.Empty);
            }

            var appMetadata = await appMetadataProvider.GetAppMetaDataByApplicationUuidAsync(guid).ConfigureAwait(false);
            if (appMetadata != null)
            {
                return (appMetadata.PackageId, appMetadata.Version, appMetadata.ApplicationSourceType, appMetadata.Name);
            }

            logger.LogWarning(
                "Failed to obtain packageId, version and applicationSourceType for the app with appUuid {appUuid}",
                appUuid);
            return (string.Empty, null, string.Empty, string.Empty);
        }

        /// <summary>
        /// Builds an Office app entry that is always marked installed and Managed. It has no
        /// ProductCode, so GetAppsAsync keys its manifest lookup on the bundle identifier.
        /// </summary>
        private async Task<ManagedApp> BuildManagedAppFromAppUuidAsync(string appUuid)
        {
            var (bundleIdentifier, version, appSourceType, appName) =
                await GetPackageIdentifierAndVersionAndApplicationSourceTypeByAppUuidAsync(appUuid).ConfigureAwait(false);
            return new ManagedApp
            {
                BundleIdentifier = bundleIdentifier,
                Version = version,
                ApplicationSourceType = appSourceType,
                Status = ApplicationStatusReason.Managed.ToString(),
                Source = SfdManagedAppSource,
                Name = appName,
                IsInstalled = true
            };
        }

        /// <summary>
        /// Maps the application data to application detail model
        /// </summary>
        /// <param name="applicationData"> The application data <see cref="ApplicationData"/> </param>
        /// <returns> The <see cref="ApplicationDetail"/>. Returns null if some exception occured. </returns>
        private ApplicationDetail MapApplicationData(HubApi.Apps.ApplicationData applicationData)
        {
            try
            {
                // Records without a product code map to null; callers filter those out.
                return string.IsNullOrEmpty(applicationData.ProductCode) ? null : new ApplicationDetail
                {
                    Id = applicationData.ProductCode,
                    UpgradeCode = applicationData.UpgradeCode,
                    IsInstalled = applicationData.IsInstalled,
                    Name = applicationData.Name,
                    Version = applicationData.Version,
                    UserApp = !string.IsNullOrEmpty(applicationData.UserId),
                    LastAction = applicationData.LastResult?.LastAction.ToString(),
                    LastError = applicationData.LastResult?.LastError,
                    LastErrorDesc = applicationData.LastResult?.LastErrorDescription,
                    AppDeploymentVersionUuid = applicationData.DeploymentVersionUuid,
                    StatusReason = MapAppStatus(),
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occured while mapping application data to details");
                return null;
            }

            ApplicationStatusReason MapAppStatus()
            {
                // With a positive Stage the status comes from the record's stage. Otherwise it
                // comes from the last result's status, and when that is missing the enum default
                // is used.
                var appStatus = applicationData.Stage > 0 ?
                       applicationData.ToAppStatus()
                    : applicationData.LastResult?.LastStatus?.ToAppStatus() ?? default;

                // UNKNOWN maps directly. Any other AppStatus name has its underscores removed
                // before conversion with ToEnum, so a name spelled like A_B must match an
                // ApplicationStatusReason member AB.
                return appStatus == AppStatus.UNKNOWN ?
                           ApplicationStatusReason.Unknown
                    : appStatus.ToString().Replace("_", string.Empty).ToEnum<ApplicationStatusReason>(true);
            }
        }

        /// <summary>
        /// Gets the build version for a managed app
        /// </summary>
        /// <param name="productCode">The productCode for which to query the app metadata.</param>
        /// <returns>The build version</returns>
        private string GetBuildVersion(string productCode)
        {
            // The manifest is read from the 64- or 32-bit view chosen by the registry manager,
            // opened read-only.
            var key = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
            var subKey = registryManager.OpenSubKey(key,
                string.Format(AppManifestPath, productCode), false);
            var appManifestXml = registryManager.GetValue(subKey, DeploymentManifestValueName)?.ToString();

            // A missing or blank manifest falls back to returning the product code itself, so
            // BuildVersion never ends up empty when a code was given.
            if (string.IsNullOrWhiteSpace(appManifestXml))
            {
                logger.LogWarning("DeploymentManifest is empty for product code {ProductCode}", productCode);
                return productCode;
            }

            try
            {
                var doc = XDocument.Parse(appManifestXml);
                // Takes the first element anywhere in the document whose local name is Identity,
                // then its first attribute named Id. A missing element or attribute throws from
                // First and lands in the catch.
                var buildVersion = doc.Descendants().First(p => p.Name.LocalName == IdentityTag).Attributes()
                    .First(y => y.Name.LocalName == IdAttribute).Value;
                return buildVersion;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while getting build version of a managed app");
                // Malformed XML or a missing Identity Id also falls back to the product code,
                // logged as an error rather than a warning.
                return productCode;
            }
        }
    }
}
