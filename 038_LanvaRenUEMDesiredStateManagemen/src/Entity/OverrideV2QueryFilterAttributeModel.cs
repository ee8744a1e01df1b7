using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity used for filtering.
    /// </summary>
    public class OverrideV2QueryFilterAttributeModel
    {
        /// <summary>
        /// Gets or sets OverrideType.
        /// </summary>
        public OverrideType OverrideType { get; set; }
        /// <summary>
        /// Gets or sets TenantUUID.
        /// </summary>
        public Guid TenantUuid { get; set; }
        /// <summary>
        /// Gets or sets CustomerUUID.
        /// </summary>
        public Guid CustomerUuid { get; set; }
        /// <summary>
        /// Gets or sets DeviceUUID.
        /// </summary>
        public Guid DeviceUuid { get; set; }
        /// <summary>
        /// Gets or sets ResourceType.
        /// </summary>
        public List<ResourceType> ResourceTypes { get; set; }

        /// <summary>
        /// Gets or sets DeviceType.
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets ActionType.
        /// </summary>
        public string ActionType { get; set; }
    }
}
