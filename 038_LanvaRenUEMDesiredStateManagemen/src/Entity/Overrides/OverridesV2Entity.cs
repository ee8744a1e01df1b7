/*
 * Storage shape of a v2 override, with resource, device, override and action types, identifier
 * metadata and audit kept as plain strings; OverridesV2Model holds the typed counterparts.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    [ExcludeFromCodeCoverage]
    public class OverridesV2Entity
    {
        public Guid OverrideUuid { get; set; }

        public long OverrideId { get; set; }

        public Guid ResourceOrganizationGroupUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public Guid CustomerUuid { get; set; }

        /// <summary>
        /// Device and resource ids are nullable, whereas the override, organization group, tenant
        /// and customer ids are required Guids.
        /// </summary>
        public Guid? DeviceUuid { get; set; }

        public string ResourceType { get; set; }

        public string DeviceType { get; set; }

        public string OverrideType { get; set; }

        public string ActionType { get; set; }

        public string OverrideReason { get; set; }

        public string OverrideReasonDescription { get; set; }

        public Guid? ResourceUuid { get; set; }

        public string ResourceIdentifierMetadata { get; set; }

        /// <summary>
        /// Corresponds to Hash on OverridesV2Model; the two names differ.
        /// </summary>
        public string DataHash { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public string Audit { get; set; }
    }
}
