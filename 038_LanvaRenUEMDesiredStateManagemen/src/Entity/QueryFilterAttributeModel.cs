using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity used for filtering.
    /// </summary>
    public class QueryFilterAttributeModel
    {
        /// <summary>
        /// Gets or sets UserUUID.
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Gets or sets DeviceUUID.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets TenantUUID.
        /// </summary>
        public Guid TenantUuid { get; set; }
    }
}
