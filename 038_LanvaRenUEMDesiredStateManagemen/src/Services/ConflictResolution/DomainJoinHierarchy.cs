/*
 * Collects domain-join hierarchy nodes by Uuid, keeping the first node for each Uuid in first-seen
 * order and folding later nodes with that Uuid into it.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    public class DomainJoinHierarchy
    {
        /// <summary>
        /// Lookup index over the same node objects that the ordered list holds.
        /// </summary>
        private readonly Dictionary<Guid, ResourceHierarchyNode> hierarchyMap =
            new Dictionary<Guid, ResourceHierarchyNode>();

        private readonly List<ResourceHierarchyNode> hierarchy = new List<ResourceHierarchyNode>();

        public DomainJoinHierarchy()
        {
        }

        /// <summary>
        /// Exposes the live list in first-seen order, not a copy.
        /// </summary>
        public IEnumerable<ResourceHierarchyNode> Hierarchy => this.hierarchy;

        public void Add(ResourceHierarchyNode desiredResource)
        {
            // On a repeated Uuid the stored node is changed in place: the newcomer's sources are
            // appended and its properties merged through GetMergedProperties. The newcomer itself
            // is not kept.
            if (this.hierarchyMap.TryGetValue(desiredResource.Uuid, out var existingNode))
            {
                this.hierarchyMap[desiredResource.Uuid].ResolvedSources.AddRange(desiredResource.ResolvedSources);
                this.hierarchyMap[desiredResource.Uuid].Properties =
                    this.hierarchyMap[desiredResource.Uuid].Properties.GetMergedProperties(desiredResource.Properties);
            }
            else
            {
                this.hierarchy.Add(desiredResource);
                this.hierarchyMap.Add(desiredResource.Uuid, desiredResource);
            }
        }
    }
}
