/*
 * Marks a device's pending resource actions as blocked when a permanent-block override exists for
 * them, and switches matching desired resources to a no-op execution policy. ProcessActionsAsync
 * drives the flow: it picks the action definitions for the device's type, turns each eligible
 * resource action into an override query filter plus a hash of its identifying metadata, and
 * hashes each desired resource the same way. It then fetches overrides through IOverridesV2Service
 * and matches them to actions and desired resources by equal hash. Results are written by changing
 * the passed-in objects; nothing is returned.
 */
using LanvaRen.UEM.DesiredStateManagement.Commons;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors
{
    public sealed class PermanentBlockActionProcessor : IDriftActionProcessor
    {
        private readonly ILogger<PermanentBlockActionProcessor> logger;
        private readonly IOverridesV2Service overrideService;
        /// <summary>
        /// Metadata key that, when an action definition lists it as a unique identifier, is filled
        /// from the resource's own UUID rather than from its Properties.
        /// </summary>
        private const string ResourceUuidKey = "resource_uuid";

        public PermanentBlockActionProcessor(ILogger<PermanentBlockActionProcessor> logger, IOverridesV2Service overrideService)
        {
            this.logger = logger;
            this.overrideService = overrideService;
        }

        public string ProcessorName => nameof(PermanentBlockActionProcessor);

        public async Task ProcessActionsAsync(List<ResourceAction> resourceActionsForDevice, ResourcesResponse resourcesResponse, DeviceStateEntity device, List<DesiredResource> desiredResources,
            CancellationToken cancellationToken)
        {
            // Built once for log messages; a missing customer UUID appears as Guid.Empty only
            // here, while the hashing steps read CustomerUuid.Value directly.
            var logContext = new { DeviceUuid = device.Uuid, DeviceType = device.Type, TenantUuid = device.TenantUuid, CustomerUuid = device.CustomerUuid ?? Guid.Empty };
            // Any exception escaping the steps below is logged and not rethrown, so this method
            // completes normally even when evaluation fails.
            try
            {
                // Narrows all action definitions in the response to those for this device's type;
                // with none, no action can be matched, so the method returns before any override
                // lookup.
                var deviceActionDefinitions = resourcesResponse.ActionDefinition.GetActionDefinitionsForDeviceType(device.Type);
                if (!deviceActionDefinitions.Any())
                {
                    logger.LogInformation("Permanent blocks evaluation skipped: No action definition found for device type {@context}", logContext);
                    return;
                }
                logger.LogDebug("Action definition found for device type {@context}", new { Context = logContext, ActionDefinitions = deviceActionDefinitions });


                // Yields one query filter and one hash per resource action that passes the source,
                // definition and metadata checks; an action that fails any check appears in
                // neither list.
                var  (blockRequestFilters, resourceActionsHash) = EvaluateResourceActionsForBlocks(resourceActionsForDevice, device, deviceActionDefinitions);
                if (blockRequestFilters.Count <= 0)
                {
                    logger.LogInformation("Permanent blocks evaluation skipped: No BlockFilter found {@context}", logContext);

                }
                // Desired resources are hashed from the same fields so that a block matched to a
                // resource action can also be matched to the desired resource with the same hash.
                var desiredResourcesHash = EvaluateDesiredResourceListForBlocks(device, deviceActionDefinitions, desiredResources, logContext);

                // Fetches the overrides selected by the filters; each returned override's Hash is
                // later compared with the locally computed hashes.
                var blocks = await overrideService
                    .FetchOverridesV2Async(resourcesResponse, blockRequestFilters, cancellationToken)
                    .ConfigureAwait(false);
                logger.LogDebug("Blocks found for resource actions {@context}", new { Context = logContext, Blocks = blocks });
                


                // Matching has to come after the fetch and both hash computations because it only
                // compares already computed hashes with the fetched blocks.
                BlockResourceAction(blocks, resourceActionsHash, desiredResourcesHash, device);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Permanent blocks evaluation failed for all resource actions {@resourceActions} on device {@context}", resourceActionsForDevice, logContext);
            }
        }

        /// <summary>
        /// Only actions whose single source has one of these origins are considered for blocking.
        /// </summary>
        private static readonly List<SourceOrigin> SourceOriginList = new()
        {
            SourceOrigin.EntitledResources, SourceOrigin.Drift
        };

        /// <summary>
        /// Keeps the definition's identifier keys that are present in the metadata, sorted by key.
        /// Example: definition keys [b, a, c] with metadata {a:1, b:2, x:9} give {a:1, b:2}; c is
        /// dropped as absent and x as not an identifier. Sorting makes the same keys and values
        /// come out in the same order whatever order the definition lists them in. A key listed
        /// twice in the definition makes Add throw.
        /// </summary>
        private static SortedDictionary<string, string> ExtractMetadataValuesFromResourceAction(IEnumerable<(string Key, bool IsRequired)> actionDefinitionMetadata,
            IDictionary<string, string> resourceActionMetadata)
        {
            var sortedDictionary = new SortedDictionary<string, string>();

            var actionDefinitionMetadataKeys = actionDefinitionMetadata.Select(x => x.Key).ToList();

            foreach (var key in actionDefinitionMetadataKeys)
            {
                if (resourceActionMetadata.TryGetValue(key, out var value))
                {
                    sortedDictionary.Add(key, value);
                }
            }
            return sortedDictionary;
        }

        /// <summary>
        /// Copies the action's Properties so the entry added below does not touch the action
        /// itself; resource_uuid is added only when the definition uses it as an identifier, and
        /// Add throws if Properties already holds that key.
        /// </summary>
        private static IDictionary<string, string> GetResourceActionMetadata(ResourceAction resourceAction, IEnumerable<(string Key, bool IsRequired)> actionDefinitionMetadata)
        {
            IDictionary<string, string> resourceActionMetadata = new Dictionary<string, string>(resourceAction.Properties);

            if (!actionDefinitionMetadata.Any(x => x.Key == ResourceUuidKey))
            {
                return resourceActionMetadata;
            }

            resourceActionMetadata.Add(ResourceUuidKey, resourceAction.ResourceUuid.ToString());
            return resourceActionMetadata;
        }

        /// <summary>
        /// Same as the ResourceAction overload, but takes the UUID from DesiredResource.Uuid.
        /// </summary>
        private static IDictionary<string, string> GetResourceActionMetadata(DesiredResource desiredResource, IEnumerable<(string Key, bool IsRequired)> actionDefinitionMetadata)
        {
            IDictionary<string, string> desiredResourceMetadata = new Dictionary<string, string>(desiredResource.Properties);

            if (!actionDefinitionMetadata.Any(x => x.Key == ResourceUuidKey))
            {
                return desiredResourceMetadata;
            }

            desiredResourceMetadata.Add(ResourceUuidKey, desiredResource.Uuid.ToString());
            return desiredResourceMetadata;
        }

        /// <summary>
        /// Example: one source with origin Drift passes; a null list, an empty list, two sources,
        /// or one source with any other origin fail.
        /// </summary>
        private static bool IsValidSingleSource(ResourceAction resourceAction)
        {
            return resourceAction.Sources != null
                && resourceAction.Sources.Count == 1
                && SourceOriginList.Contains(resourceAction.Sources[0].Origin);
        }

        /// <summary>
        /// Each action is handled inside its own try, so an exception thrown while handling one
        /// action is logged, that action is left out of both lists, and the remaining actions are
        /// still processed.
        /// </summary>
        private (List<OverrideV2HashQueryFilterAttributeModel> BlockRequestFilters,
            List<(ResourceAction resourceAction, string Hash)> resourceActionHashList) EvaluateResourceActionsForBlocks(
                List<ResourceAction> resourceActionsForDevice,
                DeviceStateEntity device,
                IEnumerable<ActionDefinitionMetadata> actionDefinitions
            )
        {
            var logContext = new { device.Uuid, device.Type, device.TenantUuid };

            var blockRequestFilters = new List<OverrideV2HashQueryFilterAttributeModel>();
            var resourceActionsHash = new List<(ResourceAction resourceAction, string Hash)>();

            foreach (var resourceAction in resourceActionsForDevice)
            {
                try
                {
                    if (!IsValidSingleSource(resourceAction))
                    {
                        logger.LogInformation("Evaluation for resource action skipped supported sources not found {@context}", new { Context = logContext, resourceAction.ActionUuid, resourceAction.Sources });
                        continue;
                    }

                    if (!TryGetActionDefinition(device, actionDefinitions, resourceAction, out var actionDefinitionMetadata))
                    {
                        continue;
                    }

                    // Identifier keys with their required flags; they decide both which metadata
                    // is checked and which values go into the filter and the hash.
                    var actionDefinitionMetadataKeys = ActionDefinitionExtensions.GetActionUniqueIdentifiers(actionDefinitionMetadata);
                    var resourceActionMetadata = GetResourceActionMetadata(resourceAction, actionDefinitionMetadataKeys);

                    // An action missing a required key is skipped with a log entry instead of
                    // being queried with incomplete identifiers.
                    if (!AllActionDefinitionMetadataExistsInActionMetadata(logContext, resourceAction, actionDefinitionMetadataKeys, resourceActionMetadata))
                    {
                        continue;
                    }

                    var resourceActionMetadataFiltered = ExtractMetadataValuesFromResourceAction(actionDefinitionMetadataKeys, resourceActionMetadata);

                    // The filter carries the same customer, types and filtered metadata as the
                    // hash below, plus the action type, device UUID and resource UUID.
                    var blockRequestFiltersForResourceAction = CreateBlockRequestFilter(device, resourceAction, resourceActionMetadataFiltered);

                    blockRequestFilters.AddRange(blockRequestFiltersForResourceAction);

                    // BlockResourceAction compares this hash with each fetched override's Hash, so
                    // its inputs line up with the HashContext inside the filter.
                    var hash = new HashContext
                    {
                        CustomerUuid = device.CustomerUuid.Value,
                        ResourceType = resourceAction.Type.ToString(),
                        DeviceType = device.Type.ToString(),
                        ResourceIdentifierMetadata = resourceActionMetadataFiltered
                    }.Hash();

                    logger.LogDebug("Block query filter created for resource action based on action definition {@context}", new
                    {
                        Context = logContext,
                        ResourceAction = resourceAction,
                        ActionDefinition = actionDefinitionMetadata,
                        BlockRequestFilter = blockRequestFiltersForResourceAction,
                        ResourceActionHash = hash
                    });

                    // Added last, so an action is paired with a hash only after its filter has
                    // been added.
                    resourceActionsHash.Add((resourceAction, hash));
                }
                catch (System.Exception ex)
                {
                    logger.LogError(ex, "Permanent blocks evaluation failed for resource action {@resourceAction} on device {@context}", resourceAction, logContext);
                }
            }

            return (blockRequestFilters, resourceActionsHash);
        }

        /// <summary>
        /// Unlike the resource action loop, this has no per-item try, so an exception here reaches
        /// the catch in ProcessActionsAsync and no blocks are applied for the device.
        /// </summary>
        private List<(DesiredResource DesiredResource, string Hash)> EvaluateDesiredResourceListForBlocks(DeviceStateEntity device, IEnumerable<ActionDefinitionMetadata> actionDefinitions,
           List<DesiredResource> desiredResources, object logContext)
        {
            var result = new List<(DesiredResource, string)>();

            foreach (var desiredResource in desiredResources)
            {
                // Desired resources are matched to definitions by their Type and ActionType, with
                // no source check.
                if (!TryGetActionDefinition(device, actionDefinitions, desiredResource, out var actionDefinitionMetadata))
                {
                    continue;
                }

                var actionDefinitionMetadataKeys = ActionDefinitionExtensions.GetActionUniqueIdentifiers(actionDefinitionMetadata);
                var resourceActionMetadata = GetResourceActionMetadata(desiredResource, actionDefinitionMetadataKeys);

                if (!AllActionDefinitionMetadataExistsInActionMetadata(logContext, desiredResource, actionDefinitionMetadataKeys, resourceActionMetadata))
                {
                    continue;
                }

                var resourceActionMetadataFiltered = ExtractMetadataValuesFromResourceAction(actionDefinitionMetadataKeys, resourceActionMetadata);

                logger.LogDebug("Desired Resource considered for block evaluation {@context}", new
                {
                    Context = logContext,
                    DesiredResource = desiredResource,
                    ActionDefinition = actionDefinitionMetadata
                });

                result.Add((desiredResource, new HashContext
                {
                    CustomerUuid = device.CustomerUuid.Value,
                    ResourceType = desiredResource.Type.ToString(),
                    DeviceType = device.Type.ToString(),
                    ResourceIdentifierMetadata = resourceActionMetadataFiltered
                }.Hash()));
            }
            return result;
        }

        /// <summary>
        /// Returns a one-element list; OverrideType restricts the query to permanent blocks for
        /// this device, action type and resource.
        /// </summary>
        private List<OverrideV2HashQueryFilterAttributeModel> CreateBlockRequestFilter(DeviceStateEntity device, ResourceAction resourceAction, SortedDictionary<string, string> resourceIdentifierMetadata)
        {

            return new List<OverrideV2HashQueryFilterAttributeModel>
                    {
                        new()
                        {
                            ActionType = resourceAction.Action,
                            DeviceUuid = device.Uuid,
                            OverrideType = OverrideType.PERMANENT_BLOCK,
                            HashContext = new()
                            {
                                CustomerUuid = device.CustomerUuid.Value,
                                ResourceIdentifierMetadata = resourceIdentifierMetadata,
                                ResourceType = resourceAction.Type.ToString(),
                                DeviceType = device.Type.ToString(),
                            },
                            ResourceUuid = resourceAction.ResourceUuid
                        }
                    };
        }

        /// <summary>
        /// Only keys flagged as required must be present; optional keys may be missing. With no
        /// required keys, All over an empty sequence returns true, so the check passes.
        /// </summary>
        private bool AllActionDefinitionMetadataExistsInActionMetadata(object logContext, ResourceAction resourceAction, IEnumerable<(string Key, bool IsRequired)> actionDefinitionMetadata,
            IDictionary<string, string> resourceActionMetadata)
        {
            var requiredActionDefinitionMetadataKeys = actionDefinitionMetadata.Where(d => d.IsRequired).Select(d => d.Key);

            if (!requiredActionDefinitionMetadataKeys.All(d => resourceActionMetadata.ContainsKey(d)))
            {
                logger.LogInformation("Permanent blocks evaluation skipped: Block not found due to metadata mismatch {@context}", new
                {
                    Context = logContext,
                    ActionDefinitionMetadata = actionDefinitionMetadata,
                    ResourceAction = resourceAction
                });
                return false;
            }

            return true;

        }

        /// <summary>
        /// Same rule as the ResourceAction overload; only the logged object differs.
        /// </summary>
        private bool AllActionDefinitionMetadataExistsInActionMetadata(object logContext, DesiredResource desiredResource, IEnumerable<(string Key, bool IsRequired)> actionDefinitionMetadata,
            IDictionary<string, string> resourceActionMetadata)
        {
            var requiredActionDefinitionMetadataKeys = actionDefinitionMetadata.Where(d => d.IsRequired).Select(d => d.Key);

            if (!requiredActionDefinitionMetadataKeys.All(d => resourceActionMetadata.ContainsKey(d)))
            {
                logger.LogInformation("Permanent blocks evaluation skipped: Block not found due to metadata mismatch {@context}", new
                {
                    Context = logContext,
                    ActionDefinitionMetadata = actionDefinitionMetadata,
                    DesiredResource = desiredResource
                });
                return false;
            }

            return true;

        }

        /// <summary>
        /// Changes the passed objects in place: matching resource actions get BLOCKED status and a
        /// reason, and matching desired resources become NO_OP with a blocking source appended. The
        /// two local lists exist only for the final log entry.
        /// </summary>
        private void BlockResourceAction(IList<OverridesV2Model> blocks, List<(ResourceAction resourceAction, string Hash)> resourceActionsHash, List<(DesiredResource DesiredResource, string Hash)> desiredResourcesHash, DeviceStateEntity device)
        {
            var blockedResourceActions = new List<ResourceAction>();
            var blockedDesiredResources = new List<DesiredResource>();
            foreach (var resourceActionHash in resourceActionsHash)
            {
                // Only the first override with an equal hash is used; its reason and reason
                // description are joined with ". " in the status description.
                var deviceActionBlock = blocks.FirstOrDefault(b => b.Hash == resourceActionHash.Hash);

                if (deviceActionBlock != null)
                {
                    var blockedResourceAction = resourceActionHash.resourceAction;
                    blockedResourceAction.Status = ActionStatus.BLOCKED;
                    blockedResourceAction.StatusReason = ActionStatusReason.PermanentResourceAssignmentBlockPresent;
                    blockedResourceAction.StatusReasonDescription = deviceActionBlock.OverrideReason + ". " + deviceActionBlock.OverrideReasonDescription;
                    blockedResourceActions.Add(blockedResourceAction);

                    // A desired resource qualifies when its hash equals the action's, it is not
                    // already NO_OP, and its ActionType string equals the block's action type. The
                    // list holds value tuples, so with no match FirstOrDefault returns a default
                    // tuple whose DesiredResource is null, which the check below handles.
                    var blockedDesiredResource = desiredResourcesHash
                              .FirstOrDefault(
                                   d => d.Hash == resourceActionHash.Hash &&
                                   d.DesiredResource.ActionExecutionPolicy != ActionExecutionPolicy.NO_OP &&
                                   d.DesiredResource.ActionType == deviceActionBlock.ActionType.ToString()
                               ).DesiredResource;

                    // Because a resource that is already NO_OP no longer qualifies, a second
                    // action with the same hash does not append a second block source to it.
                    if (blockedDesiredResource != null)
                    {
                        blockedDesiredResource.SetActionExecutionPolicy(ActionExecutionPolicy.NO_OP);
                        blockedDesiredResource.SetActionExecutionPolicyReason(ActionExecutionPolicyReason.BLOCKING_POLICY);
                        var sources = blockedDesiredResource.ActionSources.ToList();
                        // An INSTALL block is recorded as BLOCK_INSTALL; any other action type is
                        // recorded as BLOCK_REMOVE.
                        sources.Add(new ActionSource(true)
                        {
                            ActionType = deviceActionBlock.ActionType.Equals(Entity.Action.ResourceActionType.INSTALL)
                                ? Entity.Action.ResourceActionType.BLOCK_INSTALL.ToString()
                                : Entity.Action.ResourceActionType.BLOCK_REMOVE.ToString(),
                            Source = new Entity.Source
                            {
                                Origin = SourceOrigin.Overrides,
                                Type = OverrideType.PERMANENT_BLOCK.ToString()
                            }
                        });
                        blockedDesiredResource.SetResolvedSources(sources.ToArray());
                        blockedDesiredResources.Add(blockedDesiredResource);
                    }
                }
            }

            logger.LogInformation("Resource block applied to the device {@context}", new
            {
                device.Uuid,
                device.TenantUuid,
                BlockedResourceActions = blockedResourceActions,
                BlockedDesiredResources = blockedDesiredResources,
            });
        }

        /// <summary>
        /// Looks the definition up by the desired resource's Type and ActionType; a null result is
        /// logged and reported as false.
        /// </summary>
        private bool TryGetActionDefinition(DeviceStateEntity device, IEnumerable<ActionDefinitionMetadata> actionDefinitions, DesiredResource desiredResource, out ActionDefinitionMetadata actionDefinitionMetadata)
        {
            actionDefinitionMetadata = actionDefinitions
                .GetActionDefinitionForResourceAction(desiredResource.Type, desiredResource.ActionType);

            if (actionDefinitionMetadata == null)
            {
                logger.LogInformation("Permanent blocks evaluation skipped: No action definition found for action type {@context}",
                    new { TargetResourceType = desiredResource.Type, DeviceTpe = device.Type, DeviceUuid = device.Uuid, TenantUuid = device.TenantUuid });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the DesiredResource overload, keyed by the action's Type and Action.
        /// </summary>
        private bool TryGetActionDefinition(DeviceStateEntity device, IEnumerable<ActionDefinitionMetadata> actionDefinitions, ResourceAction resourceAction, out ActionDefinitionMetadata actionDefinitionMetadata)
        {
            actionDefinitionMetadata = actionDefinitions
                .GetActionDefinitionForResourceAction(resourceAction.Type, resourceAction.Action);

            if (actionDefinitionMetadata == null)
            {
                logger.LogInformation("Permanent blocks evaluation skipped: No action definition found for action type {@context}",
                    new { TargetResourceType = resourceAction.Type, DeviceTpe = device.Type, DeviceUuid = device.Uuid, TenantUuid = device.TenantUuid });
                return false;
            }
            return true;
        }
    }
}
