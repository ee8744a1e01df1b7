/*
 * Builds two kinds of inventory sample for a managed Windows application: the
 * ManagedApplicationInformationSampleModel and the unified ApplicationSampleV1Model. Each public
 * method first settles an AppStatus. It takes it either from a deployment operation, adjusted by
 * GetManagedAppStatus, or from the stored ApplicationData alone through ResolveAppStatus. On the
 * unified path that status is mapped to ApplicationStatus and a base model is created. The model
 * is then enriched with the app UUID and type from metadata, overlaid with registry details when
 * the app counts as installed, and given BranchCache P2P statistics only when managed and
 * BranchCache is enabled.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    using LanvaRen.UEM.DeviceSampling.Models;
    using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
    using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
    using VELVEREN.Win32.Utilities.Extensions;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension;
    using AppStatus = Enums.AppStatus;
    using ApplicationDeploymentStatus = EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums.ApplicationDeploymentStatus;

    /// <summary>
    /// Holds no mutable state of its own, so every call works only from its arguments and the
    /// injected providers.
    /// </summary>
    public class ManagedApplicationDataHandler : IHandleManagedApplicationData
    {
        /// <summary>
        /// Written unchanged into ManagementFlag of every ManagedApplicationInformationSampleModel
        /// this class builds.
        /// </summary>
        private const int ManagedFlag = 5;

        private readonly IHandleBranchCacheData branchCacheDataHandler;
        private readonly ILogger<ManagedApplicationDataHandler> logger;
        private readonly Core.Business.IUserMapBusiness userMapBusiness;
        private readonly Core.Provider.IAppMetadataProvider appMetadataProvider;
        private readonly IApplicationDetailsProvider applicationDetailsProvider;

        public ManagedApplicationDataHandler(
            IHandleBranchCacheData branchCacheDataHandler,
            Core.Business.IUserMapBusiness userMapBusiness,
            Core.Provider.IAppMetadataProvider appMetadataProvider,
            IApplicationDetailsProvider appDetailsProvider,
            ILogger<ManagedApplicationDataHandler> logger)
        {
            this.branchCacheDataHandler = branchCacheDataHandler;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
            this.appMetadataProvider = appMetadataProvider;
            this.applicationDetailsProvider = appDetailsProvider;
        }

        /// <summary>
        /// Operation-driven overload: the operation's Status is converted first, then adjusted by
        /// the app's IsAssumeManaged and IsUserInstalled flags and by the operation's action before
        /// the entity is built.
        /// </summary>
        public async Task<ManagedApplicationInformationSampleModel> GetManagedAppSampleEntityAsync(
            DeploymentOperation data,
            ApplicationData applicationData)
        {
            var appStatus = data.Status.ToAppStatus();
            var managedStatus = this.GetManagedAppStatus(applicationData, appStatus, data);

            return await this.BuildManagedAppSampleEntityAsync(applicationData, managedStatus).ConfigureAwait(false);
        }

        /// <summary>
        /// Operation-less overload: GetManagedAppStatus is skipped, so the assume-managed and
        /// user-installed overrides are not applied and an UNKNOWN status is not turned into
        /// QUEUED.
        /// </summary>
        public async Task<ManagedApplicationInformationSampleModel> GetManagedAppSampleEntityAsync(ApplicationData applicationData)
        {
            var appStatus = ResolveAppStatus(applicationData);

            return await this.BuildManagedAppSampleEntityAsync(applicationData, appStatus).ConfigureAwait(false);
        }

        public async Task<ApplicationSampleV1Model> BuildUnifiedAppSample(DeploymentOperation data, ApplicationData applicationData)
        {
            // ApplicationStatus from Enums.AppStatus to ApplicationStatus
            var appStatus = this.GetManagedAppStatus(applicationData, data.Status.ToAppStatus(), data);
            // Example: a MANAGED app with an Uninstall action becomes MDM_REMOVED above, maps here
            // to MdmRemoved, and that in turn sets IsSampleForUninstalledApp when the model is
            // created.
            var applicationStatus = this.MapToAppStatus(appStatus);
            var applicationV1Model = this.CreateApplicationSampleModel(applicationData, applicationStatus);

            // Must run after the model is created, because the metadata lookup keys
            // (VersionIdentifier, BundleIdentifier, Version) are copied from applicationData
            // there.
            await this.EnrichAppUuidAsync(applicationV1Model).ConfigureAwait(false);
            // The installation status is judged against this operation; when it is not Installed,
            // the registry overlay is skipped and IsInstalled keeps the value copied from
            // applicationData.
            if (applicationData.GetApplicationInstallationStatus(data).Status == ApplicationDeploymentStatus.Installed)
            {
                await this.GetInstalledAppDetailsFromRegistryAsync(applicationData, applicationV1Model).ConfigureAwait(false);
            }

            // Populate P2P BranchCache data if app is managed and BC is enabled
            if (applicationStatus == ApplicationStatus.Managed && await this.branchCacheDataHandler.IsBranchCacheEnabledAsync().ConfigureAwait(false))
            {
                // The check uses the mapped status, so an app turned into MdmRemoved or
                // UserInstalledApp gets no P2P data, and the && short-circuit means
                // IsBranchCacheEnabledAsync is awaited only for managed apps.
                applicationV1Model.Management.P2PBranchCache = this.branchCacheDataHandler.GetP2PStatistics(applicationData.ProductCode);
            }

            return applicationV1Model;
        }

        /// <summary>
        /// Mirrors the operation overload step for step, except that the status comes from
        /// ResolveAppStatus and installation status is computed without an operation.
        /// </summary>
        public async Task<ApplicationSampleV1Model> BuildUnifiedAppSample(ApplicationData data)
        {
            var appStatus = ResolveAppStatus(data);
            var applicationStatus = this.MapToAppStatus(appStatus);
            var applicationV1Model = this.CreateApplicationSampleModel(data, applicationStatus);

            await this.EnrichAppUuidAsync(applicationV1Model).ConfigureAwait(false);
            if (data.GetApplicationInstallationStatus().Status == ApplicationDeploymentStatus.Installed)
            {
                await this.GetInstalledAppDetailsFromRegistryAsync(data, applicationV1Model).ConfigureAwait(false);
            }

            // Populate P2P BranchCache data if app is managed and BC is enabled
            if (applicationStatus == ApplicationStatus.Managed && await this.branchCacheDataHandler.IsBranchCacheEnabledAsync().ConfigureAwait(false))
            {
                applicationV1Model.Management.P2PBranchCache = this.branchCacheDataHandler.GetP2PStatistics(data.ProductCode);
            }

            return applicationV1Model;
        }

        /// <summary>
        /// With no deployment stage in progress, the last recorded result is used; a null
        /// LastResult or LastStatus yields the enum's zero value rather than throwing.
        /// </summary>
        private static AppStatus ResolveAppStatus(ApplicationData applicationData)
        {
            if (applicationData.Stage == DeploymentStage.None)
            {
                return applicationData.LastResult?.LastStatus?.ToAppStatus() ?? default;
            }

            return applicationData.ToAppStatus();
        }

        /// <summary>
        /// Builds the managed application information sample entity, populating
        /// BranchCache P2P statistics and the owning user's UUID.
        /// </summary>
        private async Task<ManagedApplicationInformationSampleModel> BuildManagedAppSampleEntityAsync(ApplicationData applicationData, AppStatus managedStatus)
        {
            // Starts empty so that P2PBranchCacheStatistics is assigned only when at least one
            // statistic exists; otherwise the model keeps its own default for that property.
            var branchCacheStatistics = new List<P2PBranchCacheStatistics>();

            if (managedStatus == AppStatus.MANAGED && await this.branchCacheDataHandler.IsBranchCacheEnabledAsync().ConfigureAwait(false))
            {
                branchCacheStatistics = this.branchCacheDataHandler.GetBranchCacheStatistics(applicationData.ProductCode).ToList();
            }

            // Stays null for device-scoped apps (blank UserId) and when the mapped value is not a
            // GUID; that case is logged and the sample is still built.
            Guid? userUuid = null;
            if (!string.IsNullOrWhiteSpace(applicationData.UserId))
            {
                // fetched effective user uuid which is owner of app.
                var userId = await this.userMapBusiness.GetUserUuidAsync(applicationData.UserId).ConfigureAwait(false);
                if (Guid.TryParse(userId, out var parsedUuid))
                {
                    userUuid = parsedUuid;
                }
                else
                {
                    this.logger.LogError("Got Invalid User Uuid for sid : {sid}", applicationData.UserId);
                }
            }

            // A non-blank DeploymentVersionUuid that is not a GUID makes Guid.Parse throw a
            // FormatException, which propagates to the caller; a blank value gives null.
            var managedApplicationInformationSample = new ManagedApplicationInformationSampleModel
            {
                ApplicationId = applicationData.UpgradeCode,
                AppStatus = managedStatus.ToString(),
                ManagementFlag = ManagedFlag,
                UserUuid = userUuid,

                AppDeploymentVersionUuid = !string.IsNullOrWhiteSpace(applicationData.DeploymentVersionUuid)
                    ? Guid.Parse(applicationData.DeploymentVersionUuid)
                    : null,
            };

            if (branchCacheStatistics.Any())
            {
                managedApplicationInformationSample.P2PBranchCacheStatistics = branchCacheStatistics;
            }

            return managedApplicationInformationSample;
        }

        /// <summary>
        /// Picks the lookup by what the model carries. A non-empty VersionIdentifier (the product
        /// code) goes to the internal metadata lookup; otherwise the bundle identifier (upgrade
        /// code) plus version are used. Both branches fall back to an empty ByteString and
        /// ApplicationType.Unknown when metadata is null or unparsable.
        /// </summary>
        private async Task EnrichAppUuidAsync(ApplicationSampleV1Model applicationV1Model)
        {
            if (!string.IsNullOrEmpty(applicationV1Model.VersionIdentifier))
            {
                var appMetaData = await this.appMetadataProvider.GetInternalAppMetaDataAsync(applicationV1Model.VersionIdentifier).ConfigureAwait(false);
                // Guid.ToByteArray yields the .NET byte layout, in which the first three groups
                // are little-endian, so readers of this ByteString must decode it the same way.
                applicationV1Model.ApplicationUuid = appMetaData != null && Guid.TryParse(appMetaData.ApplicationUuId, out var uuid)
                    ? Google.Protobuf.ByteString.CopyFrom(uuid.ToByteArray())
                    : Google.Protobuf.ByteString.Empty;

                // Enum.TryParse here ignores case and also accepts a numeric string, so a number
                // that names no ApplicationType member can still be assigned.
                applicationV1Model.Type = appMetaData != null && Enum.TryParse(appMetaData.ApplicationSourceType, true, out ApplicationType appSourceType)
                    ? appSourceType
                    : ApplicationType.Unknown;
            }
            else
            {
                var appMetaData = await this.appMetadataProvider.GetAppMetaDataAsync(applicationV1Model.BundleIdentifier, applicationV1Model.Version).ConfigureAwait(false);
                applicationV1Model.ApplicationUuid = appMetaData != null && Guid.TryParse(appMetaData.ApplicationUuId, out var uuid)
                    ? Google.Protobuf.ByteString.CopyFrom(uuid.ToByteArray())
                    : Google.Protobuf.ByteString.Empty;

                applicationV1Model.Type = appMetaData != null && Enum.TryParse(appMetaData.ApplicationSourceType, true, out ApplicationType appSourceType)
                    ? appSourceType
                    : ApplicationType.Unknown;
            }

            this.logger.LogInformation("Application Uuid: {ApplicationUuid}, Application Type: {ApplicationType}", applicationV1Model.ApplicationUuid, applicationV1Model.Type);
        }

        /// <summary>
        /// Adjustments run in a fixed order. Assume-managed first lifts any non-failed status to
        /// MANAGED. Then a user-installed app that is not assume-managed is demoted from MANAGED to
        /// USER_INSTALLED_APP. Last, the switch reacts to the operation's action. Example:
        /// assume-managed, INSTALLING, Uninstall becomes MANAGED and then MDM_REMOVED.
        /// </summary>
        private AppStatus GetManagedAppStatus(ApplicationData applicationData, AppStatus appStatus, DeploymentOperation data)
        {
            // Computed from the incoming status before any override, so a failed state is never
            // masked by IsAssumeManaged.
            var isFailedApp = this.IsFailedApp(appStatus);

            if (applicationData.IsAssumeManaged && !isFailedApp)
            {
                appStatus = AppStatus.MANAGED;
            }

            // The !IsAssumeManaged guard keeps an assume-managed app from being demoted right
            // after the override above promoted it.
            if (applicationData.IsUserInstalled && appStatus == AppStatus.MANAGED
                && !applicationData.IsAssumeManaged)
            {
                appStatus = AppStatus.USER_INSTALLED_APP;
            }

            switch (appStatus)
            {
                // Because UNKNOWN is always rewritten here, this method never returns UNKNOWN, and
                // MapToAppStatus sees UNKNOWN only on the operation-less path.
                case AppStatus.UNKNOWN:
                    {
                        // Because we want to give some feedback to the app that something is happening
                        // and that we are in process of installing the application
                        appStatus = AppStatus.QUEUED;
                        break;
                    }

                // The app is reported removed either when the operation is an uninstall or when
                // the operation, given the app's current IsInstalled flag, reports Uninstalled.
                case AppStatus.MANAGED:
                    {
                        // Check if we need a MDM_REMOVED status
                        if (data.Action == OperationType.Uninstall ||
                            data.GetStatus(applicationData.IsInstalled)
                            == ApplicationDeploymentStatus.Uninstalled)
                        {
                            appStatus = AppStatus.MDM_REMOVED;
                        }

                        break;
                    }

                // In-progress or deferred states become PENDING_REMOVAL only under an Uninstall
                // action; for any other action they pass through unchanged.
                case AppStatus.INSTALLING:
                case AppStatus.DOWNLOAD_IN_PROGRESS:
                case AppStatus.CHECKING_DEVICE_ELIGIBILITY:
                case AppStatus.VALIDATING_DEPENDENT_APPS:
                case AppStatus.PENDING_REBOOT:
                case AppStatus.APP_INSTALL_DEFERRED:
                    {
                        if (data.Action == OperationType.Uninstall)
                        {
                            this.logger.LogInformation("Inside deferred condition... data is : {data}", data.ToString());

                            appStatus = AppStatus.PENDING_REMOVAL;
                        }

                        break;
                    }

                default:
                    {
                        // do nothing
                        break;
                    }
            }

            return appStatus;
        }

        /// <summary>
        /// These six states are the only ones that block the assume-managed override in
        /// GetManagedAppStatus.
        /// </summary>
        private bool IsFailedApp(AppStatus status)
        {
            return status is
                AppStatus.FAILED or
                AppStatus.DOWNLOAD_FAILED or
                AppStatus.EXECUTION_FAILED or
                AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED or
                AppStatus.DEPENDENT_APP_VALIDATION_FAILED or
                AppStatus.FINAL_DETECTION_FAILED;
        }

        /// <summary>
        /// One-to-one translation to the unified enum; any AppStatus not listed, including ones
        /// added later, is reported as NotInstalled.
        /// </summary>
        private ApplicationStatus MapToAppStatus(AppStatus status)
        {
            return status switch
            {
                AppStatus.INSTALLING => ApplicationStatus.Installing,
                AppStatus.UNKNOWN => ApplicationStatus.NotInstalled,
                AppStatus.NEEDS_REDEMPTION => ApplicationStatus.NeedsRedemption,
                AppStatus.REDEEMING => ApplicationStatus.Redeeming,
                AppStatus.PROMPTING => ApplicationStatus.Prompting,
                AppStatus.MANAGED => ApplicationStatus.Managed,
                AppStatus.MDM_REMOVED => ApplicationStatus.MdmRemoved,
                AppStatus.FINAL_DETECTION_FAILED => ApplicationStatus.FinalDetectionFailed,
                AppStatus.FAILED => ApplicationStatus.Failed,
                AppStatus.USER_INSTALLED_APP => ApplicationStatus.UserInstalledApp,
                AppStatus.PENDING_REMOVAL => ApplicationStatus.PendingRemoval,
                AppStatus.QUEUED => ApplicationStatus.Queued,
                AppStatus.DOWNLOAD_IN_PROGRESS => ApplicationStatus.DownloadInProgress,
                AppStatus.DOWNLOAD_FAILED => ApplicationStatus.DownloadFailed,
                AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED => ApplicationStatus.DeviceEligibilityCheckFailed,
                AppStatus.EXECUTION_FAILED => ApplicationStatus.ExecutionFailed,
                AppStatus.DEPENDENT_APP_VALIDATION_FAILED => ApplicationStatus.DependentAppValidationFailed,
                AppStatus.CHECKING_DEVICE_ELIGIBILITY => ApplicationStatus.CheckingDeviceEligibility,
                AppStatus.VALIDATING_DEPENDENT_APPS => ApplicationStatus.ValidatingDependentApps,
                AppStatus.PENDING_REBOOT => ApplicationStatus.PendingReboot,
                AppStatus.APP_INSTALL_DEFERRED => ApplicationStatus.AppInstallDeferred,
                _ => ApplicationStatus.NotInstalled,
            };
        }

        /// <summary>
        /// Reads the installed-app list for the owning user, or for the device when UserId is
        /// blank, including system apps and entries without a display name. It takes the first
        /// entry whose ProductKey equals the model's VersionIdentifier, ignoring case. When nothing
        /// matches, the model is left exactly as created.
        /// </summary>
        private async Task GetInstalledAppDetailsFromRegistryAsync(
            ApplicationData applicationData,
            ApplicationSampleV1Model applicationV1Model)
        {
            var isDeviceApp = string.IsNullOrWhiteSpace(applicationData.UserId);
            var allInstalledAppDetails = await this.applicationDetailsProvider.GetApplicationListDetailsAsync(applicationData.UserId, isDeviceApp, includeSystemApps: true, includeWithoutDisplayName: true).ConfigureAwait(false);
            var matchingInstalledApp = allInstalledAppDetails.FirstOrDefault(a =>
                applicationV1Model.VersionIdentifier.Equals(a.ProductKey, StringComparison.InvariantCultureIgnoreCase));
            if (matchingInstalledApp != null)
            {
                // updating model with more relevant details from installed Applications list from Registry
                applicationV1Model.ApplicationArchitecture = Enum.TryParse(matchingInstalledApp.ArchitectureType.ToString(), out ApplicationArchitecture architecture) ? architecture : ApplicationArchitecture.Unknown;
                applicationV1Model.UninstallString = matchingInstalledApp.UnInstallString;
                applicationV1Model.QuietUninstallString = matchingInstalledApp.QuietUninstallString;
                applicationV1Model.ReportedPublisher = matchingInstalledApp.ReportedPublisher;
                applicationV1Model.ReportedVersion = matchingInstalledApp.Version;
                applicationV1Model.DynamicSize = matchingInstalledApp.AppSize;
                applicationV1Model.InstalledDate = matchingInstalledApp.InstalledDate.ToIsoUtcFromYyyyMMdd();
                applicationV1Model.InstalledLanguage = matchingInstalledApp.InstalledLanguage;
                applicationV1Model.InstalledLocation = matchingInstalledApp.InstalledLocation;
                applicationV1Model.IsSystemApp = matchingInstalledApp.IsSystemApp;
                applicationV1Model.ReportedType = ApplicationReportedType.PrimaryCatalogApp;
                // A registry match overrides the IsInstalled value copied from applicationData
                // earlier.
                applicationV1Model.IsInstalled = true;
            }
        }

        /// <summary>
        /// Every model built here is marked managed. A blank or invalid DeploymentVersionUuid
        /// becomes an empty ByteString instead of throwing, and a blank UserId marks the app
        /// device-scoped. BundleIdentifier receives the upgrade code and VersionIdentifier the
        /// product code.
        /// </summary>
        private ApplicationSampleV1Model CreateApplicationSampleModel(ApplicationData applicationData, ApplicationStatus applicationStatus)
        {
            return new ApplicationSampleV1Model
            {
                BundleIdentifier = applicationData.UpgradeCode,
                Management = new DeviceApplicationManagement
                {
                    IsManaged = true,
                    DeploymentVersionUuid = Guid.TryParse(applicationData.DeploymentVersionUuid, out var uuid)
                        ? Google.Protobuf.ByteString.CopyFrom(uuid.ToByteArray())
                        : Google.Protobuf.ByteString.Empty,
                    Status = applicationStatus,
                },
                IsInstalled = applicationData.IsInstalled,
                SampleSource = SampleSource.LanvarenWindowsProtectionAgent,
                VersionIdentifier = applicationData.ProductCode,
                Version = applicationData.Version,
                IsSampleForUninstalledApp = applicationStatus.Equals(ApplicationStatus.MdmRemoved),
                IsApplicationDeviceScoped = string.IsNullOrWhiteSpace(applicationData.UserId),
                ReportedName = applicationData.Name,
                ReportedType = ApplicationReportedType.PrimaryCatalogApp,
            };
        }
    }
}
