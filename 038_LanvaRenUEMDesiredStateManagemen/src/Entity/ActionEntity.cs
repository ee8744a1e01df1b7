/*
 * Maps one row of the action table: identity, user, device, resource and tenant UUIDs, category,
 * resource type, status with reason, and policy, sources and metadata held as strings. The action
 * name lives in two columns, a nullable integer legacy code and a string. Reading ActionType
 * prefers the string and falls back to converting the legacy code through ActionTypeHelper. The
 * ActionStatus navigation ties the row to its ActionStatusEntity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanvaRen.UEM.DesiredStateManagement.Utilities;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [Table("action")]
    public class ActionEntity
    {
        /// <summary>
        /// Database-generated identity; ActionStatusEntity rows point back to it through their
        /// ActionId foreign key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("action_id")]
        public long ActionId { get; set; }

        [Column("action_uuid")]
        public Guid ActionUuid { get; set; }

        [Column("user_uuid")]
        public Guid UserUuid { get; set; }

        [Column("device_uuid")]
        public Guid DeviceUuid { get; set; }

        [Column("resource_uuid")]
        public Guid ResourceUuid { get; set; }

        [Column("action_category")]
        public ActionCategory ActionCategory { get; set; }

        [Column("resource_type")]
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// Consulted only when the string action column is null.
        /// </summary>
        [Column("action_type")]
        public int? ActionTypeLegacy {get; set;}

        [Column("action")]
        public string ActionType
        {
            // The fallback runs only on null, so an empty string is returned as is and the legacy
            // code is ignored.
            get => actionType ?? ActionTypeHelper.GetActionTypeString(ActionTypeLegacy);
            set => actionType = value;
        }

        [Column("source")]
        public string Source { get; set; }

        [Column("sources")]
        public string Sources { get; set; }

        [Column("policy")]
        public string Policy { get; set; }

        [Column("metadata")]
        public string MetaData { get; set; }

        [Column("target")]
        public string Target { get; set; }

        [Column("version")]
        public string Version { get; set; }
        
        /// <summary>
        /// Has no Column attribute; ActionStatusEntity links back through its Action property and
        /// ActionId key.
        /// </summary>
        public ActionStatusEntity ActionStatus { get; set; }

        [Column("status")]
        public ActionStatus Status { get; set; }

        [Column("last_modified_time")]
        public DateTime LastModifiedTime { get; set; }

        [Column("tenant_uuid")]
        public Guid? TenantUuid { get; set; }

        [Column("status_reason")]
        public ActionStatusReason StatusReason { get; set; }

        [Column("status_reason_description")]
        public string StatusReasonDescription { get; set; }

        /// <summary>
        /// Backing field for ActionType; setting it to null turns the legacy fallback back on.
        /// </summary>
        private string actionType;
    }
}
