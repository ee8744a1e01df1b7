using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities
{
    public sealed class ApiEntitlements
    {
        public ApiEntitlements()
        {
            Entitlements = new Dictionary<ResourceType, IEnumerable<Entity.Entitlement>>();
            MigrationAndReadStatuses = new Dictionary<ResourceType, MigrationAndReadStatus>();
        }

        /// <summary>
        /// Determines whether Read path is enabled or not.
        /// This flag is populated from Entitlement API response and
        /// if this is set to false we will default it to old service for all resource types.
        /// </summary>
        public bool IsReadPathEnabledForAllResourceTypes { get; set; }

        /// <summary>
        /// List of resourceType to determine what all resource type is migrated and on which table Entitlement service is to be called.
        /// </summary>
        public IDictionary<ResourceType, MigrationAndReadStatus> MigrationAndReadStatuses { get; set; }

        public IDictionary<ResourceType, IEnumerable<Entity.Entitlement>> Entitlements { get; set; }
    }
}
