/*
 * Builds one execution hierarchy for domain-join configuration from overrides and entitled
 * resources, then picks the first node of that hierarchy as the desired resource.
 * ComputeResourceHierarchy feeds domain-join overrides first and resources second into a
 * DomainJoinHierarchy. That hierarchy merges nodes sharing a Uuid, so an override node keeps its
 * place ahead of the resource nodes. ResolveDesiredResource reads only the first hierarchy's first
 * node and turns it into an immediately executed desired resource. It returns no conflict state
 * and does not read the execution trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    public class DomainJoinConflictsResolver : IResourceConflictsResolver
    {
        /// <summary>
        /// Only DOMAIN_JOIN_CONFIG resources and overrides take part; entries of any other type are
        /// ignored here.
        /// </summary>
        private static readonly Func<Resource, bool> IsODJResource =
            (r) => r.Type == ResourceType.DOMAIN_JOIN_CONFIG;

        private static readonly Func<OverrideModel, bool> IsODJOverride =
            (o) => o.ResourceType == ResourceType.DOMAIN_JOIN_CONFIG;

        public IEnumerable<ResourceExecutionHierarchy> ComputeResourceHierarchy(
            IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides)
        {
            var hierarchy = new DomainJoinHierarchy();

            // Overrides are added before resources on purpose: when both share a Uuid, the
            // override node is kept and only the resource's sources and properties are merged into
            // it, so action type, version, policy and target stay those of the override.
            foreach (var @override in overrides.Where(IsODJOverride))
            {
                var overrideHierarchyNode = Map(@override);
                hierarchy.Add(overrideHierarchyNode);
            }

            foreach (var resource in resources.Where(IsODJResource))
            {
                var resourceHierarchyNode = Map(resource);
                hierarchy.Add(resourceHierarchyNode);
            }

            // The identifier is empty and the nodes keep insertion order, so the first node is the
            // first distinct Uuid seen, which is an override whenever any domain-join override
            // exists.
            var executionHierarchy = new ResourceExecutionHierarchy(
                string.Empty, ResourceType.DOMAIN_JOIN_CONFIG, hierarchy.Hierarchy.ToArray());

            return new List<ResourceExecutionHierarchy>()
            {
                executionHierarchy,
            };
        }

        public (IEnumerable<Resource> ExcludedResources, IEnumerable<OverrideModel> ExcludedOverrides)
            GetExcludedResourcesAndOverrides(IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides)
        {
            // Nothing is excluded by this resolver; both lists are always empty.
            return (new List<Resource>(), new List<OverrideModel>());
        }

        public (IEnumerable<MutableDesiredResource> DesiredResources,
            IEnumerable<ConflictResolutionStateModel> UpdatedConflictState)
            ResolveDesiredResource(IEnumerable<ResourceExecutionHierarchy> hierarchy,
                IEnumerable<ConflictResolutionStateModel> executionTrail)
        {
            // Needs at least one hierarchy, as First() throws on an empty sequence;
            // ComputeResourceHierarchy always yields exactly one. With no nodes, nothing is
            // desired.
            if (hierarchy.First().ResourceHierarchyNodes.Any())
            {
                // Only the first node is acted on; nodes with other Uuids are dropped.
                var actionResource =
                    Map(hierarchy.First().ResourceHierarchyNodes.First());
                return (new List<MutableDesiredResource>()
                {
                    actionResource,
                }, new List<ConflictResolutionStateModel>());
            }

            return (new List<MutableDesiredResource>(), new List<ConflictResolutionStateModel>());
        }

        private ResourceHierarchyNode Map(OverrideModel @override)
        {
            // A missing Source is replaced by a new one; its ResourceUuid and, below, its Origin
            // are then set from this override.
            var source = @override.Source ?? new Source();
            source.ResourceUuid = @override.ResourceUuid;

            // Target is the override's own unless null or empty, then the "target" metadata key,
            // else an empty string.
            var hierarchyNode = new ResourceHierarchyNode()
            {
                Uuid = @override.ResourceUuid,
                Properties = @override.MetaData,
                ActionType = @override.ActionType,
                Version = @override.Version,
                Policy = @override.Policy,
                Target = string.IsNullOrEmpty(@override.Target) ? GetResourceTarget(@override.MetaData) : @override.Target,
                ResourceIdentifier = string.Empty,
                Type = ResourceType.DOMAIN_JOIN_CONFIG,
                ResolvedSources = new List<ActionSource>()
            };

            source.Origin = SourceOrigin.Overrides;
            hierarchyNode.ResolvedSources.Add(new ActionSource(true)
            {
                ActionType = @override.ActionType,
                Source = source
            });

            // && binds tighter than ||, so a node is pending when a one-time persistable override
            // has not failed (a null status is read as the enum's default value), or when the
            // override is permanent, whatever its status.
            if (@override.OverrideType == OverrideType.ONETIME_PERSISTABLE
                    && @override.Status.GetValueOrDefault() != OverrideStatus.FAILED
                || @override.OverrideType == OverrideType.PERMANENT)
            {
                hierarchyNode.HasAnyPendingOverrides = true;
            }

            return hierarchyNode;
        }

        /// <summary>
        /// Resource nodes always install, carry no policy, take version and target from the
        /// "version" and "target" properties (empty when absent) and get one entitlement source.
        /// </summary>
        private ResourceHierarchyNode Map(Resource resource)
        {
            return new ResourceHierarchyNode()
            {
                Type = ResourceType.DOMAIN_JOIN_CONFIG,
                Uuid = resource.Uuid,
                Properties = resource.Properties,
                Target = GetResourceTarget(resource.Properties),
                Policy = null,
                ResourceIdentifier = string.Empty,
                ActionType = "INSTALL",
                Version = resource.Properties.TryGetValue("version", out var version) ? version : string.Empty,
                ResolvedSources = new List<ActionSource>()
                {
                    new ActionSource(true)
                    {
                        ActionType = "INSTALL",
                        Source = new Source()
                        {
                            Type = "Entitlement",
                            ResourceUuid = resource.Uuid,
                            Origin = SourceOrigin.EntitledResources
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Copies the node into a desired resource marked for immediate execution. The resolved
        /// sources are copied into an array and the resource identifier is forced to empty.
        /// </summary>
        private MutableDesiredResource Map(ResourceHierarchyNode selectedHierarchyNode)
        {
            return new MutableDesiredResource()
                   .SetActionType(selectedHierarchyNode.ActionType)
                   .SetProperties(selectedHierarchyNode.Properties)
                   .SetVersion(selectedHierarchyNode.Version)
                   .SetPolicy(selectedHierarchyNode.Policy)
                   .SetResolvedSources(selectedHierarchyNode.ResolvedSources.ToArray())
                   .SetUuid(selectedHierarchyNode.Uuid)
                   .SetType(selectedHierarchyNode.Type)
                   .SetTarget(selectedHierarchyNode.Target)
                   .SetResourceIdentifier(string.Empty)
                   .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                   .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.AUTO_DEPLOYMENT_OR_OVERRIDE);
        }

        private string GetResourceTarget(IDictionary<string, string> properties)
        {
            // Yields an empty string rather than null when the key is absent.
            return properties.TryGetValue("target", out var target) ? target : string.Empty;
        }
    }
}
