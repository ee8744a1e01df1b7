/*
 * Plain data holder for one action row being migrated, with Guid ids, integer-coded category, type
 * and status, and target, source, metadata, policy, version and action kept as plain strings.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Migration
{
    public class ActionMigrationEntity
    {
        /// <summary>
        /// Tenant and resource ids are nullable; action, user and device ids are plain Guids that
        /// default to Guid.Empty.
        /// </summary>
        public Guid? TenantUuid { get; set; }

        public Guid ActionUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        public Guid? ResourceUuid { get; set; }

        public int ActionCategory { get; set; }

        public int? ResourceType { get; set; }

        public string Target { get; set; }

        public string Source { get; set; }

        public string Sources { get; set; }

        public string MetaData { get; set; }

        public string Policy { get; set; }

        public string Version { get; set; }

        public string Action { get; set; }

        public int Status { get; set; }

        public DateTime? LastModifiedTime { get; set; }
    }
}
