/*
 * Typed form of a v2 override: enums for the override, resource and action types, a
 * SortedDictionary for resource identifier metadata and an AuditContext for audit, alongside the
 * ids, hash, reason text and timestamps also held by OverridesV2Entity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    [ExcludeFromCodeCoverage]
    public class OverridesV2Model
    {
        public Guid OverrideUuid { get; set; }

        public OverrideType OverrideType { get; set; }

        public Guid ResourceOrganizationGroupUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public Guid CustomerUuid { get; set; }

        public ResourceType ResourceType { get; set; }

        public string DeviceType { get; set; }

        public ResourceActionType ActionType { get; set; }

        /// <summary>
        /// Nullable as in the entity, so an override need not name a device or a resource.
        /// </summary>
        public Guid? DeviceUuid { get; set; }

        public Guid? ResourceUuid { get; set; }

        /// <summary>
        /// SortedDictionary keeps its keys ordered, so enumerating the metadata yields the same
        /// sequence whatever the insertion order.
        /// </summary>
        public SortedDictionary<string, string> ResourceIdentifierMetadata { get; set; }

        public string Hash { get; set; }

        public string OverrideReason { get; set; }

        public string OverrideReasonDescription { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public AuditContext Audit { get; set; }
    }
}
