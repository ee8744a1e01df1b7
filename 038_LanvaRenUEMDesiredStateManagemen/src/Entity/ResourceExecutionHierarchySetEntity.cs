using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class ResourceExecutionHierarchySetEntity
    {
        /// <summary>
        /// Gets or sets DeviceUuid.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets UserUuid.
        /// </summary>
        public Guid UserUuid { get; set; }
        
        /// <summary>
        /// Gets or sets tenant Uid
        /// </summary>
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Gets or sets resource execution hierarchies
        /// </summary>
        public List<ResourceExecutionHierarchy> ExecutionHierarchies { get; set; }

        /// <summary>
        /// Identity hash for execution hierarchies
        /// </summary>
        public int HierarchyHash { get; set; }
    }
}
