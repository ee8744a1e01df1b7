/*
 * Filters a device's pending resource actions while the device is in maintenance mode. Maintenance
 * mode counts as active only when the device type is exactly "APPLE" or "ANDROID", the
 * configuration's feature flag is on for the device's customer and organization group, and the
 * resolved delivery stage is one of two DeviceDeliveryStage values. When it is active, actions
 * whose only source is entitled resources or drift are dropped and every other action is kept. In
 * every other case, including any exception, the caller gets a new list holding all input actions
 * unchanged.
 */
using EnsureThat;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System.Collections.Immutable;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Processes device maintenance mode logic by filtering resource actions.
    /// </summary>
    internal sealed class DeviceMaintenanceModeProcessor(
        IDeviceMaintenanceModeConfiguration deviceMaintenanceModeConfiguration,
        ILogger<DeviceMaintenanceModeProcessor> logger) : IDeviceMaintenanceModeProcessor
    {
        private readonly ILogger logger = logger;
        private readonly IDeviceMaintenanceModeConfiguration deviceMaintenanceModeConfiguration = deviceMaintenanceModeConfiguration;

        /// <inheritdoc/>
        public async Task<List<ResourceAction>> FilterResourceActionsAsync(DeviceStateEntity deviceState, IList<ResourceAction> resourceActions, CancellationToken cancellationToken = default)
        {
            // Null or empty input returns a new empty list before any maintenance check runs, so
            // no configuration lookup happens for it.
            if (resourceActions == null || !resourceActions.Any())
            {
                return [];
            }

            try
            {
                // A null device state or inactive maintenance mode returns a new list with every
                // action, not the caller's own list.
                if (deviceState == null || !await IsMaintainceModeEnabledAsync(deviceState, cancellationToken).ConfigureAwait(false))
                {
                    return [.. resourceActions];
                }

                // Each action is logged as a small projection, and only the first source's origin
                // is included.
                logger.LogDebug(
                       "Device {DeviceUuid} is in ACTIVE maintenance mode; resource actions : {ResourceActions}",
                       deviceState.Uuid,
                       resourceActions.Select(r => new
                       {
                           ActionUuid = r.ActionUuid,
                           Action = r.Action,
                           Status = r.Status,
                           StatusReasonDescription = r.StatusReasonDescription,
                           SourceOrigin = r.Sources?.FirstOrDefault()?.Origin
                       }).ToList());

                var allowedResourceActions = new List<ResourceAction>();
                var removedActions = new List<ResourceAction>();

                // Example: three actions with sources [Drift], [EntitledResources, Drift] and
                // null. Only the first is removed, because only actions with exactly one
                // qualifying source count as auto-deployed.
                foreach (var resourceAction in resourceActions)
                {
                    if (!IsValidAutoDeployResourceAction(resourceAction))
                    {
                        allowedResourceActions.Add(resourceAction);
                        continue;
                    }

                    removedActions.Add(resourceAction);
                }

                if (removedActions.Count > 0)
                {
                    logger.LogDebug(
                        "Device {DeviceUuid} is in ACTIVE maintenance mode; removed actions : {SResourceActions}",
                        deviceState.Uuid,
                        removedActions.Select(r => new
                        {
                            ResourceUuid = r.ResourceUuid,
                            Action = r.Action,
                            Status = r.Status,
                            StatusReasonDescription = r.StatusReasonDescription,
                            IsGeneratedByOnetimeOverride = r.IsGeneratedByOnetimeOverride
                        }).ToList());
                }

                return allowedResourceActions;
            }
            catch (System.Exception exception)
            {
                // Any exception, including one from the feature flag lookup, falls back to the
                // full unfiltered list, so a failure never drops actions.
                logger.LogError(exception, "Maintenance action filtering failed for device: {DeviceUuid}.", deviceState?.Uuid);
                return [.. resourceActions];
            }
        }

        /// <summary>
        /// Origins that mark an action as auto-deployed; these actions are the only ones withheld
        /// during maintenance mode.
        /// </summary>
        private static readonly IReadOnlyList<SourceOrigin> SourceOriginAutoDeploymentList = new List<SourceOrigin>
        {
           SourceOrigin.EntitledResources,
           SourceOrigin.Drift
        };

        private static bool IsValidAutoDeployResourceAction(ResourceAction resourceAction)
        {
            return resourceAction.Sources != null && resourceAction.Sources.Count == 1
                && SourceOriginAutoDeploymentList.Contains(resourceAction.Sources[0].Origin);
        }

        /// <summary>
        /// Stages are compared with the enum member names by exact, case-sensitive string equality;
        /// null or whitespace means not active.
        /// </summary>
        private static bool IsMaintenanceModeActive(string deliveryStage)
        {
            if (string.IsNullOrWhiteSpace(deliveryStage))
            {
                return false;
            }

            return deliveryStage == DeviceDeliveryStage.DELIVERY_STAGE_UNLOCK_INIT.ToString()
                   || deliveryStage == DeviceDeliveryStage.DELIVERY_STAGE_READ_OUT_OVERRIDES_COMPLETED.ToString();
        }
        
        private static string? ResolveDeliveryStage(DeviceStateEntity deviceState)
        {
            // Precedence: the delivery stage on the device state first, then the one on the device.
            if (!string.IsNullOrWhiteSpace(deviceState.DeliveryStage))
            {
                return deviceState.DeliveryStage;
            }

            // Falls back to the device's enum stage rendered as its name. The result is null when
            // no device is attached, and IsMaintenanceModeActive treats that as inactive.
            return deviceState.Device?.DeliveryStage.ToString();
        }

        /// <summary>
        /// The checks run cheapest first: device type, then the asynchronous feature flag lookup,
        /// then the delivery stage.
        /// </summary>
        private async Task<bool> IsMaintainceModeEnabledAsync(DeviceStateEntity deviceState,CancellationToken cancellationToken = default)
        {
            // Maintenance mode (DeviceDeliveryStage) applies only to Apple and Android devices.
            if (deviceState.Type != "APPLE" && deviceState.Type != "ANDROID")
            {
                logger.LogDebug(
                       "Device Maintenance Mode is not applicable for deviceType {DeviceType}. Skipping maintenance action filtering. DeviceUuid: {DeviceUuid}", deviceState.Type, deviceState.Uuid);
                // The type comparison is ordinal and case-sensitive, so a value such as "Apple" is
                // treated as not applicable.
                return false;
            }

            bool featureFlag = await deviceMaintenanceModeConfiguration.IsFeatureFlagEnabledAsync(new OrganizationGroupIdentifiers(deviceState.CustomerUuid ?? Guid.Empty, deviceState.OrganizationGroupUuid), cancellationToken).ConfigureAwait(false);
            if (!featureFlag)
            {
                logger.LogDebug(
                       "Device Maintenance Mode feature flag is disabled or unavailable. Skipping maintenance action filtering. DeviceUuid: {DeviceUuid}", deviceState.Uuid);
                return false;
            }

            var deliveryStage = ResolveDeliveryStage(deviceState);

            logger.LogDebug("Current delivery stage for the device:{@DeviceUuid} is {@DeliveryStage}.", deviceState.Uuid,deliveryStage);

            return IsMaintenanceModeActive(deliveryStage);
        }
    }

}
