/*
 * Carries one action's identifiers, category, resource type, status and reason, timestamp and
 * free-text fields such as policy, metadata and target, with no behaviour of its own.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Action
{
    /// <summary>
    /// Model for Action to show in action.log for RSE and ALM
    /// </summary>
    public class ActionModel
    {
        public long ActionId { get; set; }
        public Guid ActionUuid { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid ResourceUuid { get; set; }
        public ActionCategory ActionCategory { get; set; }
        public ResourceType ResourceType { get; set; }
        /// <summary>
        /// Nullable int kept beside the string ActionType; null means no legacy value, which is
        /// distinct from 0.
        /// </summary>
        public int? ActionTypeLegacy { get; set; }
        
        /// <summary>
        /// Type of action
        /// </summary>
        public string ActionType { get; set; }
        public string Source { get; set; }
        public string Sources { get; set; }
        public string Policy { get; set; }
        public string MetaData { get; set; }
        public string Target { get; set; }
        public string Version { get; set; }
        public ActionStatus Status { get; set; }
        public ActionStatusReason StatusReason { get; set; }
        public DateTime LastModifiedTime { get; set; }
        /// <summary>
        /// TenantUuid and IsGeneratedByOnetimeOverride are nullable, so absent values stay null
        /// instead of taking a default.
        /// </summary>
        public Guid? TenantUuid { get; set; }
        public long ActionStatusId { get; set; }
        public bool? IsGeneratedByOnetimeOverride { get; set; }
        public string StatusReasonDescription { get; set; }
    }
}
