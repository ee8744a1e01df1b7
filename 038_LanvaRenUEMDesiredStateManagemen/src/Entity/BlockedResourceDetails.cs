/*
 * Groups a blocked resource with the override that targets it and the overrides that block it.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class BlockedResourceDetails
    {
        public BlockedResourceDetails(Resource blockedResource, OverrideModel blockedOverride, IEnumerable<OverrideModel> blockingOverrides)
        {
            BlockedOverride = blockedOverride;
            BlockedResource = blockedResource;
            BlockingOverrides = blockingOverrides;
        }
        /// <summary>
        /// Uses the blocked override's resource UUID when BlockedOverride is set; otherwise
        /// BlockedResource.Uuid, so BlockedResource must then be non-null or this throws.
        /// </summary>
        public Guid ResourceUuid => BlockedOverride?.ResourceUuid ?? BlockedResource.Uuid;
        public Resource BlockedResource { get; set; }
        public OverrideModel BlockedOverride { get; set; }
        public IEnumerable<OverrideModel> BlockingOverrides { get; set; }
    }
}
