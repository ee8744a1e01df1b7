/*
 * Removes stored actions for one device and user once the device's reported state shows they are
 * done, or when they failed or went stale. The single-argument CleanAsync fetches the workflow,
 * application and profile state segments and deserializes them into a DeviceStateEntity. It then
 * hands that entity to the two-argument overload. That overload loads the matching actions, groups
 * them by resource type and asks a per-type helper for the IDs of actions whose resource already
 * appears in the state. It adds failed and expired actions, then removes the distinct IDs in one
 * repository call. Each stage catches its own exceptions and logs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Device.Management.Models;
using Core.Provider;
using System.Threading;
using Core.Model;

namespace EvviNo.Hub.Win32Agent.DSM.ActionStore
{
    public class CleanActionStore : ICleanActionStore
    {
        private readonly ILogger logger;
        private readonly IActionRepository actionRepository;
        private readonly IDeviceStateProvider deviceStateProvider;
        private readonly IAppMetadataProvider appMetadataProvider;
        public CleanActionStore(
            IActionRepository actionRepository, 
            IDeviceStateProvider deviceStateProvider, 
            IAppMetadataProvider appMetadataProvider,
            ILogger<CleanActionStore> logger)
        {
            this.logger = logger;
            this.actionRepository = actionRepository;
            this.deviceStateProvider = deviceStateProvider;
            this.appMetadataProvider = appMetadataProvider;
        }

        /// <summary>
        /// DeviceId must parse as a Guid. Otherwise Guid.Parse throws, and the failure is only
        /// logged by the catch below, so nothing is cleaned.
        /// </summary>
        public async Task CleanAsync(DeviceSettings deviceSettings)
        {
            try
            {
                // These names must match the keys that the helpers pass to GetSegmentAs
                // ("workflow", "application", "profile"). A segment missing here leaves its helper
                // with nothing to read, and that helper removes nothing.
                var segments = new List<string>
                {
                    "workflow",
                    "application",
                    "profile"
                };

                var deviceState =  await this.deviceStateProvider.GetManyDevicesAsync(
                                    new List<Guid> { Guid.Parse(deviceSettings.DeviceId) }, DeviceContext.DeviceOnly, segments.ToArray());
                // The custom contract resolver controls how the provider's JSON maps onto
                // DeviceStateEntity, so plain default deserialization would not be equivalent.
                var serializationSettings = new JsonSerializerSettings
                {
                    ContractResolver = new DeviceStateContractResolver()
                };
                var deviceStateEntity = JsonConvert.DeserializeObject<DeviceStateEntity>(deviceState.ToString(), serializationSettings);
                this.logger.LogDebug("Device state is: {@DeviceStateEntity}.", deviceStateEntity);
                await CleanAsync(deviceSettings, deviceStateEntity);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Failed to clean action store.");
            }
        }

        /// <summary>
        /// The state can come from the overload above or from a caller that already holds it. A
        /// null state logs a warning and removes nothing, including failed or expired actions.
        /// </summary>
        public async Task CleanAsync(DeviceSettings deviceSettings, DeviceStateEntity deviceStateEntity)
        {
            try
            {     
                if (deviceStateEntity == null)
                {
                    this.logger.LogWarning("Clean up action store failed, Device State is empty.");
                    return;
                }

                // Actions are limited to the pair of this device and this user, so the same
                // device's actions for other users are left alone.
                var actions = await this.actionRepository.LoadAllAsync(x => x.DeviceUuid == Guid.Parse(deviceSettings.DeviceId) && x.UserUuid == Guid.Parse(deviceSettings.UserUuid), CancellationToken.None);

                // The dictionary maps each resource type to its actions, and its key is taken from
                // the first action of each group. For example, actions typed WORKFLOWS, APPS,
                // WORKFLOWS give two keys, with WORKFLOWS holding two actions. Types other than
                // the three checked below are grouped but never matched against device state.
                var actionDictionary = actions.GroupBy(r => r.ResourceType).Select(l => l.Select(x => x)).ToDictionary(x => x.First().ResourceType);

                this.logger.LogDebug("Actions from Action Repository : {@Actions}", actions);
                this.logger.LogDebug("Action Dictionary from Action Repository : {@Actions}", actionDictionary);

                // The same ID can be added by a state match, by failure and by expiry, so
                // duplicates are dropped with Distinct before removal.
                var actionsToBeRemoved = new List<long>();

                if (actionDictionary.ContainsKey(ResourceType.WORKFLOWS))
                {
                    actionsToBeRemoved.AddRange(GetRemovalsForWorkflows(actionDictionary[ResourceType.WORKFLOWS], deviceStateEntity));
                }

                if (actionDictionary.ContainsKey(ResourceType.APPS))
                {
                    actionsToBeRemoved.AddRange(await GetRemovalsForAppsAsync(actionDictionary[ResourceType.APPS], deviceStateEntity).ConfigureAwait(false));
                }

                if (actionDictionary.ContainsKey(ResourceType.PROFILES))
                {
                    actionsToBeRemoved.AddRange(GetRemovalsForProfiles(actionDictionary[ResourceType.PROFILES], deviceStateEntity));
                }

                // Failed actions are removed whatever the device state says.
                var failedOrProcessedActions = actions.Where(x => x.ActionStatus.Status == ActionStatus.FAILED);

                if (failedOrProcessedActions.Any())
                {
                    this.logger.LogDebug("Failed Actions to be removed from the action store {@FailedOrProcessedActionsToBeRemoved}", failedOrProcessedActions);
                    actionsToBeRemoved.AddRange(failedOrProcessedActions.Select(x => x.ActionId));
                }

                // An action expires once 24 hours have passed since its status last changed,
                // compared against UTC now. For example, an action last modified at 10:00 UTC is
                // removed by a run after 10:00 UTC the next day.
                var expiredActions = actions.Where(x => x.ActionStatus.LastModifiedTime.AddHours(24) < DateTime.UtcNow);

                if (expiredActions.Any())
                {
                    this.logger.LogDebug("Expired Actions to be removed from the action store {@ExpiredActionsToBeRemoved}", expiredActions);
                    actionsToBeRemoved.AddRange(expiredActions.Select(x => x.ActionId));
                }

                // The repository is called only when at least one ID was collected.
                if (actionsToBeRemoved.Any())
                {
                    this.logger.LogDebug("Actions to be Removed from Action Store with Action IDs {@ActionsToBeRemoved}", actionsToBeRemoved.Distinct());
                    await this.actionRepository.RemoveAllActionsAsync(actionsToBeRemoved.Distinct(), CancellationToken.None).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to clean action store for device {DeviceUuid} and user {UserUuid}", deviceSettings.DeviceId, deviceSettings.UserUuid);
            }
        }

        /// <summary>
        /// A profile action counts as done when an installed profile has the same UUID and the same
        /// version. An exception, such as an unreadable segment, is logged, and the IDs gathered so
        /// far are still returned.
        /// </summary>
        private IEnumerable<long> GetRemovalsForProfiles(IEnumerable<ActionEntity> actions, DeviceStateEntity deviceStateEntity)
        {
            var actionsToBeRemoved = new List<long>();
            try
            {
                var profileList = deviceStateEntity.GetSegmentAs<ProfileList>("profile");

                this.logger.LogDebug("Profiles in Device State : {@ProfilesInDeviceState}", profileList);

                foreach (var action in actions)
                {
                    // ResourceUuid.ToString() yields lowercase hex, so the case-insensitive
                    // comparison lets UUID strings from the device match in either case.
                    var existsInInstalled = profileList.InstalledProfiles.Any(p => string.Equals(p.ProfileUuid, action.ResourceUuid.ToString(), StringComparison.OrdinalIgnoreCase) && p.Version == action.Version);
                    if (existsInInstalled)
                    {
                        actionsToBeRemoved.Add(action.ActionId);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get removals for profiles in action store.");
            }
            return actionsToBeRemoved;
        }
        /// <summary>
        /// An app action counts as done when its ResourceUuid is among the application UUIDs
        /// resolved from managed apps that are also installed. The action's own version is not
        /// compared here. The installed version only selects which metadata entry supplies the
        /// UUID.
        /// </summary>
        private async Task<IEnumerable<long>> GetRemovalsForAppsAsync(IEnumerable<ActionEntity> actions, DeviceStateEntity deviceStateEntity)
        {
            var actionsToBeRemoved = new List<long>();
            try
            {
                var applicationSegment = deviceStateEntity.GetSegmentAs<ApplicationList>("application");

                this.logger.LogDebug("Applications in Device State : {@ApplicationsInDeviceState}", applicationSegment);

                if (applicationSegment.ManagedApps.Any())
                {
                    // Each managed app is paired with the first installed app that has the same
                    // bundle identifier. Managed apps with no installed match become null and are
                    // filtered out.
                    var deviceApps = applicationSegment.ManagedApps.Select(x => applicationSegment.InstalledApps.FirstOrDefault(a => a.BundleIdentifier == x.BundleIdentifier)).Where(a => a != null);
                    var listOfApplicationUuid = new List<string>();
                    foreach (var app in deviceApps)
                    {
                        // Metadata is fetched one app at a time, awaited in sequence. If any
                        // lookup throws, the catch discards the whole app result, and no app
                        // actions are removed.
                        var metadata = await this.appMetadataProvider.GetAppMetaDataAsync(app.BundleIdentifier, app.Version).ConfigureAwait(false);
                        listOfApplicationUuid.Add(metadata.ApplicationUuId);
                    }

                    if (listOfApplicationUuid.Any())
                    {
                        foreach (var action in actions)
                        {
                            // Contains uses ordinal, case-sensitive string equality, unlike the
                            // profile check.
                            if (listOfApplicationUuid.Contains(action.ResourceUuid.ToString()))
                            {
                                actionsToBeRemoved.Add(action.ActionId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get removals for Applications in action store.");
            }
            return actionsToBeRemoved;
        }

        /// <summary>
        /// A workflow action counts as done when the state lists a workflow with an equal Guid and
        /// an equal version. A missing segment or an empty list yields no removals.
        /// </summary>
        private List<long> GetRemovalsForWorkflows(IEnumerable<ActionEntity> actions, DeviceStateEntity deviceState)
        {
            var actionsToBeRemoved = new List<long>();
            try
            {
                var workflows = deviceState.GetSegmentAs<WorkflowSegmentEntity>("workflow")?.Workflows;

                this.logger.LogDebug("Workflows in Device State : {@WorkflowsInDeviceState}", workflows);

                if (workflows != null && workflows.Any())
                {
                    foreach (var action in actions)
                    {
                        var existsInInstalled = workflows.Any(x => x.Uuid == action.ResourceUuid && x.Version == action.Version);
                        if (existsInInstalled)
                        {
                            actionsToBeRemoved.Add(action.ActionId);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get removals for Workflows in action store.");
            }
            return actionsToBeRemoved;
        }
    }
}
