/*
 * Converts device-side outcomes into ResourceActionResultMessage records and publishes each batch
 * with a single bulk call on the injected publisher. Three entry points handle raw action results,
 * desired resources paired with their overrides, and overrides blocked by compliance. The first
 * two load the execution hierarchy for the device, user and tenant from the conflict-state
 * repository once per batch. For app resources they attach the serialized hierarchy entry as
 * reason metadata. Every entry point checks its input for null, builds the complete message list,
 * publishes it, and then logs it at debug level.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.Messaging;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OverrideModel = LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideModel;
using ActionStatus = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus;
using Policy = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ResourceType;
using Source = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides.Source;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    /// <summary>
    /// Holds no per-call state: every method works only on its arguments and the three injected
    /// dependencies, so one instance can serve several batches.
    /// </summary>
    public class DsmFeedbackProcessor : IDsmFeedbackProcessor
    {
        private readonly IPublisher<ResourceActionResultMessage> publisher;
        private readonly IConflictStateRepository conflictStateRepository;
        private readonly ILogger<DsmFeedbackProcessor> logger;

        /// <summary>
        /// Stores the dependencies exactly as given; nothing here checks them for null.
        /// </summary>
        public DsmFeedbackProcessor(IPublisher<ResourceActionResultMessage> publisher, IConflictStateRepository conflictStateRepository, ILogger<DsmFeedbackProcessor> logger)
        {
            this.publisher = publisher;
            this.conflictStateRepository = conflictStateRepository;
            this.logger = logger;
        }

        /// <summary>
        /// Only the outer collection is checked. A null desiredResources is allowed and is treated
        /// as empty further down. Null elements inside resourceActionResults are not checked and
        /// would fail while the messages are built.
        /// </summary>
        public async Task ProcessActionResultsForFeedbackAsync(IEnumerable<ResourceActionResult> resourceActionResults, IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            Param<IEnumerable<ResourceActionResult>> resourceActionResultsEnsureThat = Ensure.That(resourceActionResults);
            resourceActionResultsEnsureThat.IsNotNull();

            //resourceActionResult should not be null, we are ignoring null checks for the performance reasons 
            var resourceActionResultMessages = await GetResourceMessagesAsync(resourceActionResults, desiredResources, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // Publishing happens only after the repository lookup and the mapping of every result
            // have finished, so an exception in either step means nothing from this batch is sent.
            publisher.PublishBulk(resourceActionResultMessages);
            logger.LogDebug("Resource action result message sent to HUB {@ResourceActionResultMessage}", resourceActionResultMessages);
        }

        /// <summary>
        /// Every pair is checked before the repository is queried, so one null resource or null
        /// overrides collection throws ArgumentNullException before anything is published. The
        /// sequence is enumerated here and again during mapping, so it has to yield the same pairs
        /// both times.
        /// </summary>
        public async Task ProcessResourcesAndOverridesForFeedbackAsync(IEnumerable<(DesiredResource resource, IEnumerable<OverrideModel> overrides)> resourcesAndOverrides, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            Param<IEnumerable<(DesiredResource resource, IEnumerable<OverrideModel> overrides)>> resourcesAndOverridesensureThat = Ensure.That(resourcesAndOverrides);
            resourcesAndOverridesensureThat.IsNotNull();

            foreach ((DesiredResource resource, IEnumerable<OverrideModel> overrides) in resourcesAndOverrides)
            {
                Param<DesiredResource> resourceEnsureThat = Ensure.That(resource);
                resourceEnsureThat.IsNotNull();
                Param<IEnumerable<OverrideModel>> overridesEnsureThat = Ensure.That(overrides);
                overridesEnsureThat.IsNotNull();
            }

            // The list holds one message per override, not one per resource.
            var resourceActionResultMessages = await GetResourceMessagesFromOverridesAsync(resourcesAndOverrides, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            publisher.PublishBulk(resourceActionResultMessages);
            logger.LogDebug("Resource action result message sent to HUB {@ResourceActionResultMessage}", resourceActionResultMessages);
        }

        /// <summary>
        /// Unlike the other entry points, this one is synchronous and does not query the
        /// repository. The messages carry no hierarchy metadata.
        /// </summary>
        public void ProcessBlockedOverridesForFeedback(IEnumerable<(OverrideModel resourceOverride, OverrideModel complianceOverride)> overrideModels, Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken)
        {
            Param<IEnumerable<(OverrideModel resourceOverride, OverrideModel complianceOverride)>> overridesEnsureThat = Ensure.That(overrideModels);
            overridesEnsureThat.IsNotNull();

            var resourceMessages = GetResourceMessageFromOverrides(overrideModels, deviceUuid, userUuid);
            // GetResourceMessageFromOverrides returns a deferred Select; ToList runs it so the
            // publisher receives a materialized list.
            publisher.PublishBulk(resourceMessages.ToList());
            logger.LogDebug("Resource action result message sent to HUB {@ResourceActionResultMessage} with blocked overrides", resourceMessages);
        }

        /// <summary>
        /// A null entity policy becomes a default-constructed contract policy rather than null, so
        /// every ActionEntity built here has a Policy object.
        /// </summary>
        private static Policy.ResourcePolicy MapFrom(Entity.ResourcePolicy resourcePolicy)
        {
            if (resourcePolicy is null)
            {
                return new Policy.ResourcePolicy();
            }
            return new Policy.ResourcePolicy()
            {
                IsRequired = resourcePolicy.IsRequired,
                IsEVM = resourcePolicy.IsEVM,
                RetryCount = resourcePolicy.RetryCount,
                RetryBackoffRate = resourcePolicy.RetryBackoffRate,
                TimeOutInSeconds = resourcePolicy.TimeOutInSeconds
            };
        }

        /// <summary>
        /// Each pair becomes one message, marked NOT_APPLICABLE, with the fixed error text "Blocked
        /// by Compliance". The compliance override, serialized to JSON, becomes the reason
        /// metadata. Everything else comes from the resource override, whose single Source is
        /// turned into a one-element list. That Source must be non-null, while its SourceInfo may
        /// be null and then yields null identifier and name.
        /// </summary>
        private IEnumerable<ResourceActionResultMessage> GetResourceMessageFromOverrides(IEnumerable<(OverrideModel resourceOverride, OverrideModel complianceOverride)> overrideModels, Guid deviceUuid, Guid userUuid)
        {
            return overrideModels.Select(o =>
            {
                ResourceActionResultMessage resourceMessage = new ResourceActionResultMessage()
                {
                    ResourceUuid = o.resourceOverride.ResourceUuid,
                    DeviceUuid = deviceUuid,
                    UserUuid = userUuid,
                    Reason = new Contracts.Action.Reason
                    {
                        ErrorMessage = "Blocked by Compliance",
                        MetaData = JsonConvert.SerializeObject(o.complianceOverride)
                    },
                    ActionEntity = new Contracts.Action.ActionEntity
                    {
                        Action = o.resourceOverride.ActionType,
                        Properties = o.resourceOverride.MetaData,
                        ResourceUuid = o.resourceOverride.ResourceUuid,
                        Target = o.resourceOverride.Target,
                        Type = (ResourceType)Enum.Parse(typeof(ResourceType), o.resourceOverride.ResourceType.ToString()),
                        Policy = MapFrom(o.resourceOverride.Policy),
                        Sources = new List<Source>()
                        {
                            new Source
                            {
                                Type = o.resourceOverride.Source.Type,
                                SourceInfo = new Contracts.Overrides.SourceInfo()
                                {
                                    Identifier = o.resourceOverride.Source.SourceInfo?.Identifier,
                                    Name = o.resourceOverride.Source.SourceInfo?.Name
                                }
                            }
                        }
                    },
                    Timestamp = DateTimeOffset.UtcNow,
                    ActionStatus = ActionStatus.NOT_APPLICABLE
                };
                return resourceMessage; ;
            });
        }

        /// <summary>
        /// The hierarchy is fetched once and reused for every result in the batch instead of being
        /// fetched per result.
        /// </summary>
        private async Task<List<ResourceActionResultMessage>> GetResourceMessagesAsync(IEnumerable<ResourceActionResult> resourceActionResult, IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            desiredResources = desiredResources ?? new List<DesiredResource>();

            var resourceHierarchies = await conflictStateRepository.GetHierarchyAsync(new QueryFilterAttributeModel
            {
                DeviceUuid = deviceUuid,
                UserUuid = userUuid,
                TenantUuid = tenantUuid
            }, cancellationToken).ConfigureAwait(false);

            // Produces exactly one message per action result and keeps the input order.
            return resourceActionResult.Select(x =>
            {
                // A desired resource matches when its Uuid is equal and its action type matches
                // ignoring case. For example, an action "Install" matches a desired resource with
                // ActionType "INSTALL" and the same Uuid. When several match, the first wins. When
                // none match, the value is null and the sources come from the action itself.
                DesiredResource desiredResource = desiredResources.FirstOrDefault(r =>
                    r.Uuid == x.ResourceAction.ResourceUuid &&
                    string.Equals(r.ActionType, x.ResourceAction.Action, StringComparison.OrdinalIgnoreCase));

                // Both enums are converted by name through ToString and Enum.Parse, so a name
                // missing from the contract enum throws ArgumentException. If a matching desired
                // resource has non-null ActionSources, its entries that have a Source are used. An
                // empty result still counts, because ?? falls back only on null. Only when there
                // is no match, or ActionSources is null, are the action's own Sources used. If
                // those are null as well, Sources stays null.
                ResourceActionResultMessage resourceActionResultMessage = new ResourceActionResultMessage
                {
                    ResourceUuid = x.ResourceAction.ResourceUuid,
                    DeviceUuid = deviceUuid,
                    UserUuid = userUuid,
                    ActionStatus = (ActionStatus)Enum.Parse(typeof(ActionStatus), x.ActionStatus.ToString()),
                    Reason = new Contracts.Action.Reason
                    {
                        ErrorMessage = x.ErrorMessage,
                        MetaData = GetResourceHierarchy(x.ResourceAction.Type, x.ResourceAction.Properties, resourceHierarchies)
                    },
                    ActionEntity = new Contracts.Action.ActionEntity
                    {
                        Action = x.ResourceAction.Action,
                        Properties = x.ResourceAction.Properties,
                        ResourceUuid = x.ResourceAction.ResourceUuid,
                        Target = x.Target,
                        Type = (ResourceType)Enum.Parse(typeof(ResourceType), x.ResourceAction.Type.ToString()),
                        Sources = desiredResource?.ActionSources
                            ?.Where(a => a.Source != null)
                            .Select(a => new Source
                            {
                                Type = a.Source.Type,
                                SourceInfo = new Contracts.Overrides.SourceInfo
                                {
                                    Identifier = a.Source.SourceInfo?.Identifier,
                                    Name = a.Source.SourceInfo?.Name
                                }
                            })
                            .ToList()
                            ?? x.ResourceAction.Sources
                            ?.Select(s => new Source
                            {
                                Type = s.Type,
                                SourceInfo = new Contracts.Overrides.SourceInfo
                                {
                                    Identifier = s.SourceInfo?.Identifier,
                                    Name = s.SourceInfo?.Name
                                }
                            })
                            .ToList(),
                        Policy = MapFrom(x.ResourceAction.Policy)
                    },
                    Timestamp = DateTimeOffset.UtcNow
                };
                return resourceActionResultMessage;
            })
            .ToList();
        }

        /// <summary>
        /// Returns JSON only for APPS resources that have a non-empty "package_identifier" property
        /// and a hierarchy entry whose ResourceIdentifier equals it. For example, identifier "x"
        /// against an entry with "x" gives that entry serialized. Against "X" it gives null, since
        /// == compares case-sensitively. Every other type returns null.
        /// </summary>
        private string GetResourceHierarchy(Entity.ResourceType type, IDictionary<string, string> properties, IEnumerable<ResourceExecutionHierarchy> resourceHierarchies)
        {
            string resourceHierarchy = null;
            if (type == Entity.ResourceType.APPS)
            {
                string packageIdentifier = null;
                if (properties != null)
                {
                    // On a missing key TryGetValue sets packageIdentifier to null, so the
                    // IsNullOrEmpty check below also covers absent properties.
                    properties.TryGetValue("package_identifier", out packageIdentifier);
                }
                if (!string.IsNullOrEmpty(packageIdentifier))
                {
                    // The first matching entry wins, so when entries share an identifier,
                    // repository order decides which one is serialized.
                    var hierarchy = resourceHierarchies.FirstOrDefault(s => s.ResourceIdentifier == packageIdentifier);
                    if (hierarchy != null)
                    {
                        resourceHierarchy = JsonConvert.SerializeObject(hierarchy);
                    }
                }
            }
            return resourceHierarchy;
        }

        /// <summary>
        /// Properties and the top-level ResourceUuid come from the resource. Action, target, type,
        /// policy, source and the ActionEntity ResourceUuid come from the override. The hierarchy
        /// lookup combines the override's ResourceType with the resource's properties. Status.Value
        /// requires every override to have a status, or it throws InvalidOperationException.
        /// OverrideStatusMapper maps only COMPLETED to SUCCESS and FAILED to FAILED. Any other
        /// status gets default(ActionStatus), the enum member with value zero.
        /// </summary>
        private async Task<List<ResourceActionResultMessage>> GetResourceMessagesFromOverridesAsync(IEnumerable<(DesiredResource resource, IEnumerable<OverrideModel> overrides)> resourcesAndOverrides, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            var resourceHierarchies = await conflictStateRepository.GetHierarchyAsync(new QueryFilterAttributeModel
            {
                DeviceUuid = deviceUuid,
                UserUuid = userUuid,
                TenantUuid = tenantUuid
            }, cancellationToken).ConfigureAwait(false);

            // The nested Select produces one inner sequence per resource, and SelectMany flattens
            // them. Two resources with three and one overrides give four messages. A resource with
            // no overrides contributes none.
            return resourcesAndOverrides.Select(x => x.overrides.Select(o =>
            {
                ResourceActionResultMessage resourceActionResultMessage = new ResourceActionResultMessage
                {
                    ResourceUuid = x.resource.Uuid,
                    DeviceUuid = deviceUuid,
                    UserUuid = userUuid,
                    Reason = new Contracts.Action.Reason
                    {
                        MetaData = GetResourceHierarchy(o.ResourceType, x.resource.Properties, resourceHierarchies)
                    },
                    ActionEntity = new Contracts.Action.ActionEntity
                    {
                        Action = o.ActionType,
                        Properties = x.resource.Properties,
                        ResourceUuid = o.ResourceUuid,
                        Target = o.Target,
                        Type = (ResourceType)Enum.Parse(typeof(ResourceType), o.ResourceType.ToString()),
                        Policy = MapFrom(o.Policy),
                        Sources = new List<Source>
                        {
                            new Source
                            {
                                // Source is dereferenced without a null check, so every override
                                // needs a Source. Its SourceInfo may be null.
                                Type = o.Source.Type,
                                SourceInfo = new Contracts.Overrides.SourceInfo()
                                {
                                    Identifier = o.Source.SourceInfo?.Identifier,
                                    Name = o.Source.SourceInfo?.Name
                                }
                            }
                        }
                    },
                    Timestamp = DateTimeOffset.UtcNow,
                    ActionStatus = OverrideStatusMapper.TryGetValue(o.Status.Value, out ActionStatus actionStatus) ? actionStatus : default(ActionStatus),
                };
                return resourceActionResultMessage;
            }))
            .SelectMany(l => l)
            .ToList();
        }

        // Mapper for OverrideStatus to ActionStatus
        private static readonly Dictionary<OverrideStatus, ActionStatus> OverrideStatusMapper = new Dictionary<OverrideStatus, ActionStatus>
        {
            { OverrideStatus.COMPLETED, ActionStatus.SUCCESS },
            { OverrideStatus.FAILED, ActionStatus.FAILED },
        };
    }
}
