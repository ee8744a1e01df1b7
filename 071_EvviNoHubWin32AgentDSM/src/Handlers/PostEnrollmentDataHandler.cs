/*
 * Answers a post-enrollment data request by reporting whether the DSM feature flag is on and, when
 * it is, how many automatically deployed apps and profiles the device is entitled to. HandlerAsync
 * first checks the flag, then triggers an entitlement sync, reads the entitlement cache and
 * filters its resources to AUTO apps and profiles. GetEntitiesAsync turns each filtered resource
 * into an EntityData, combining resource properties, the stored action for the same resource UUID
 * and the device's reported application and profile segments. Any exception escaping these steps
 * is logged and turned into an ApplicationError status with whatever the response held so far.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.Entitlement;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DSM.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.Handlers
{
    public class PostEnrollmentDataHandler : RequestHandler<PostEnrollmentData>, IWin32Agent
    {
        private readonly IActionRepository actionRepository;
        private readonly IManageEntitlementCache entitlementCacheManager;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IDeviceStateProvider deviceStateProvider;
        private readonly IEntitlementSynchronizer entitlementSynchronizer;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<PostEnrollmentDataHandler> logger;

        public PostEnrollmentDataHandler(
            IActionRepository actionRepository,
            IManageEntitlementCache entitlementCacheManager,
            IDeviceSettingsProvider deviceSettingsProvider,
            IDeviceStateProvider deviceStateProvider,
            IEntitlementSynchronizer entitlementSynchronizer,
            IFeatureHelper featureHelper,
            ILogger<PostEnrollmentDataHandler> logger)
        {
            this.actionRepository = actionRepository;
            this.entitlementCacheManager = entitlementCacheManager;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.deviceStateProvider = deviceStateProvider;
            this.entitlementSynchronizer = entitlementSynchronizer;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns Ok on every path that does not throw, including when the cache cannot be read;
        /// in that case the counts and entity data are left as the response was constructed.
        /// </summary>
        public override async Task<(MessageStatus, PostEnrollmentData)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received Apps and Profiles Details Data Request, Id: {messageId}", messageId);

            var response = new PostEnrollmentData();

            try
            {
                // The default is false, so a missing DSM key is treated as disabled and the
                // handler returns without syncing.
                var isDsmEnabled = featureHelper.GetFeatureKeyValue("DSM", false);
                if (!isDsmEnabled)
                {
                    response.DsmEnabled = false;
                    logger.LogInformation("DSM Feature is disabled, Id: {messageId}", messageId);
                    return (MessageStatus.Ok, response);
                }

                response.DsmEnabled = true;
                // Awaited inside the try, so a failed sync ends the request as ApplicationError
                // before the cache is read.
                await SyncEntitlements().ConfigureAwait(false);
                if (entitlementCacheManager.TryGetCachedEntitlements(out ResourcesResponse entitlementResponse))
                {
                    var resources = entitlementResponse?.Resources;
                    logger.LogDebug("Resources from Entitlement cache, count: {Count}", resources?.Count);
                    // Covers both a null resource list and an empty one. -1 means nothing is
                    // entitled at all, unlike 0, which means resources exist but none are AUTO
                    // apps or profiles.
                    if (resources?.Any() != true)
                    {
                        response.AppsCount = -1;
                        response.ProfilesCount = -1;
                        logger.LogInformation("DSM Resource List is Empty, Id: {messageId}", messageId);
                        return (MessageStatus.Ok, response);
                    }

                    // The filter is lazy and runs again on each enumeration: the two Count calls
                    // and ToList. A resource qualifies only if its deployment_mode property exists
                    // and equals AUTO ignoring case, so "auto" matches but a missing key does not.
                    var autoResourceList = resources
                        .Where(x => (x.Type == ResourceType.APPS || x.Type == ResourceType.PROFILES) &&
                        x.Properties.TryGetValue("deployment_mode", out var deploymentMode) &&
                        "AUTO".Equals(deploymentMode, StringComparison.OrdinalIgnoreCase));

                    response.AppsCount = autoResourceList.Count(x => x.Type == ResourceType.APPS);
                    response.ProfilesCount = autoResourceList.Count(x => x.Type == ResourceType.PROFILES);

                    // The whole per-resource list is added as a single element.
                    response.EntityData.Add(await GetEntitiesAsync(autoResourceList.ToList()).ConfigureAwait(false));
                }

                logger.LogInformation("Populated apps and profiles details data response, Id: {messageId}", messageId);
                return (MessageStatus.Ok, response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling PostEnrollment Data request. Id: {messageId}", messageId);
                return (MessageStatus.ApplicationError, response);
            }
        }

        /// <summary>
        /// Builds one EntityData per filtered resource, in input order. Actions and device state
        /// are loaded once up front rather than per resource.
        /// </summary>
        private async Task<IList<EntityData>> GetEntitiesAsync(IList<Resource> autoResourceList)
        {
            var actions = await actionRepository.LoadAllAsync(p =>
                (p.ResourceType == ResourceType.APPS || p.ResourceType == ResourceType.PROFILES), System.Threading.CancellationToken.None).ConfigureAwait(false);

            ApplicationList appList = null;
            ProfileList profileList = null;
            // On failure both lists stay null, and the installed check below falls through to the
            // action-based status.
            var (isSuccess, deviceStateEntity) = await TryGetDeviceStateAsync().ConfigureAwait(false);
            if (isSuccess)
            {
                appList = deviceStateEntity.GetSegmentAs<ApplicationList>("application");
                profileList = deviceStateEntity.GetSegmentAs<ProfileList>("profile");
            }

            var entityList = new List<EntityData>();
            foreach (var resource in autoResourceList)
            {
                // If several actions share the UUID, the first is used. If none does, action is
                // null, which sets ActionType to 0 and the status to Initialized.
                var action = actions.FirstOrDefault(x => x.ResourceUuid == resource.Uuid);

                // Missing string properties become empty strings. ResourceType is parsed from the
                // resource type name ignoring case and throws when no EntityResourceType member
                // matches, which fails the whole request through HandlerAsync's catch. ActionType
                // falls back to value 0 when the action is null or its type name does not parse.
                var entity = new EntityData()
                {
                    ResourceUdid = resource.Uuid.ToString(),
                    EntityId = resource.Properties.TryGetValue("version_identifier", out var version) ? version : string.Empty,
                    PackageId = resource.Properties.TryGetValue("package_identifier", out var packageId) ? packageId : string.Empty,
                    DisplayName = resource.Properties.TryGetValue("display_name", out var displayName) ? displayName : string.Empty,
                    ResourceType = (EntityResourceType)Enum.Parse(typeof(EntityResourceType), resource.Type.ToString(), true),
                    ActionType = (EntityActionType)(Enum.TryParse<EntityActionType>(action?.ActionType.ToString(), true, out var actionType)
                    ? (int)actionType
                    : 0),
                    Version = resource.Properties.TryGetValue("version", out var messageVersion) ? messageVersion : string.Empty,
                    SourceType = resource.Properties.TryGetValue("application_source_type", out var installedSource) ? installedSource : string.Empty,
                };

                // Installed state overrides the stored action. A profile must match both the UUID
                // string and the version, so an installed older version does not count as
                // processed. An app matches only on a bundle identifier equal to the resource UUID
                // string.
                if (profileList?.InstalledProfiles?.Any(p => p.ProfileUuid.ToString() == entity.ResourceUdid && p.Version == entity.Version) == true
                    || appList?.ManagedApps?.Any(p => p.BundleIdentifier == entity.ResourceUdid) == true)
                {
                    entity.ActionStatus = EntityActionStatus.Processed;
                    logger.LogDebug("Entitlement is installed, Entity name: {entityName}", entity.DisplayName);
                }
                else
                {
                    // A missing action or a null status yields Initialized.
                    entity.ActionStatus = action?.ActionStatus?.Status != null ? GetActionStatus(action.ActionStatus.Status) : EntityActionStatus.Initialized;
                }

                entityList.Add(entity);
            }

            return entityList;
        }

        private async Task SyncEntitlements()
        {
            logger.LogDebug($"Dsm sync for post enrolment onboarding.");

            await entitlementSynchronizer.SyncEntitlementAsync(
                new SyncOptions { SyncSource = VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.PostEnrollmentOnboarding }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false when the device id is not a parseable GUID or when any step throws.
        /// Exceptions are logged here and not rethrown, so the caller treats device state as
        /// optional.
        /// </summary>
        private async Task<(bool isSuccess, DeviceStateEntity deviceStateEntity)> TryGetDeviceStateAsync()
        {
            DeviceStateEntity deviceStateEntity = null;
            try
            {
                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                if (Guid.TryParse(deviceSettings.DeviceId, out Guid deviceId))
                {
                    var segments = new[] { "application", "profile" };

                    // Requests only the two segments that GetEntitiesAsync reads, for this single
                    // device.
                    var deviceState = await deviceStateProvider.GetManyDevicesAsync(new List<Guid> { deviceId }, DeviceContext.DeviceOnly, segments).ConfigureAwait(false);

                    var contractResolver = new DeviceStateContractResolver();

                    var serializerSettings = new JsonSerializerSettings
                    {
                        ContractResolver = contractResolver,
                    };

                    // The custom contract resolver controls how the returned JSON maps onto
                    // DeviceStateEntity.
                    deviceStateEntity = JsonConvert.DeserializeObject<DeviceStateEntity>(deviceState.ToString(), serializerSettings);
                    return (true, deviceStateEntity);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error getting Device State");
            }

            return (false, deviceStateEntity);
        }

        /// <summary>
        /// The mapping shifts names: a stored INITIALIZED action reports InProgress, while
        /// Initialized is kept for any other status and for resources with no action status at all.
        /// </summary>
        private EntityActionStatus GetActionStatus(ActionStatus actionStatus)
        {
            switch (actionStatus)
            {
                case ActionStatus.FAILED:
                    return EntityActionStatus.Failed;
                case ActionStatus.INITIALIZED:
                    return EntityActionStatus.InProgress;
                case ActionStatus.PROCESSED:
                    return EntityActionStatus.Processed;
                default:
                    return EntityActionStatus.Initialized;
            }
        }
    }
}
