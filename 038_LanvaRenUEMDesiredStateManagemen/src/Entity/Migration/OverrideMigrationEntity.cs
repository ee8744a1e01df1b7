/*
 * Plain data holder for one override row being migrated, mixing Guid keys, integer-coded type and
 * status fields, and strings for target, source, policy, metadata, version and action.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Migration
{
    public class OverrideMigrationEntity
    {
        /// <summary>
        /// Nullable, so a row may arrive without an override id of its own.
        /// </summary>
        public Guid? OverrideUuid { get; set; }

        public Guid? TenantUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        public Guid? ResourceUuid { get; set; }

        public int ResourceType { get; set; }

        public string Target { get; set; }

        public string Source { get; set; }

        public string SourceInfo { get; set; }

        public string Policy { get; set; }

        public string MetaData { get; set; }

        public int OverrideType { get; set; }

        public int? Status { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Both timestamps are non-nullable here, unlike in ActionMigrationEntity, so an unset
        /// value reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedTime { get; set; }

        public DateTime LastModifiedTime { get; set; }

        public string Action { get; set; }

        public string ResourceIdentifierValue { get; set; }

        public int? ResourceIdentifierType { get; set; }
    }
}
