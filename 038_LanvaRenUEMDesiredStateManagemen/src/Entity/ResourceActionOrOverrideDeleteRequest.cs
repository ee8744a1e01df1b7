using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Request to delete resource action or override.
    /// </summary>
    public class ResourceActionOrOverrideDeleteRequest
    {
        /// <summary>
        /// Gets or sets User Uuid.
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Gets or sets Device Uuid.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets Tenant Uuid.
        /// </summary>
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Gets or sets list of resources.
        /// </summary>
        public IReadOnlyCollection<ResourceActionOrOverrideDelete> Resources { get; set; }
    }
}
