using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity Class for Override Table
    /// </summary>
    [Table("override")]
    public class Override
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("override_id")]
        public long OverrideId { get; set; }

        /// <summary>
        /// Foreign key to user id provision data
        /// </summary>
        [Column("user_uuid")]
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Foreign key to device id provision data
        /// </summary>
        [Column("device_uuid")]
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Foreign key to resource (app, profile, product etc)
        /// </summary>
        [Column("resource_uuid")]
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Type of resource. Eg. App, Profile, Product, Workflow etc
        /// </summary>
        [Column("resource_type")]
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// Action to modify the resource (Set, Remove etc.).
        /// </summary>
        [Column("action_type")]
        public int? ActionTypeLegacy { get; set; }

        /// <summary>
        /// Action to modify the resource (Set, Remove etc.).
        /// </summary>
        [Column("action")]
        public string ActionType
        {
            get => actionType ?? Utilities.ActionTypeHelper.GetActionTypeString(ActionTypeLegacy);
            set => actionType = value;
        }

        /// <summary>
        /// Target/Parent of a resource.
        /// Null for single resource. For Application child resource, target is app_uuid.
        /// For V3 child resource like restriction and config target will be resource_action_uuid of application
        /// </summary>
        [Column("target")]
        public string Target { get; set; }

        /// <summary>
        /// Resource source.
        /// </summary>
        [Column("source")]
        public string Source { get; set; }

        /// <summary>
        /// Additional Info for Blueprints.
        /// Workflow - Include Workflow Uuid, Resource Uuid.
        /// </summary>
        [Column("source_info")]
        public SourceInfo SourceInfo { get; set; }

        /// <summary>
        /// Resource Policy.
        /// </summary>
        [Column("policy")]
        public ResourcePolicy Policy { get; set; }

        /// <summary>
        /// Override Status.
        /// </summary>
        [Column("status")]
        public OverrideStatus? Status { get; set; }

        /// <summary>
        /// Additional info for resource.
        /// </summary>
        [Column("metadata")]
        public string MetaData { get; set; }

        /// <summary>
        /// Indicates whether device or user override.
        /// </summary>
        [Column("override_type")] 
        public OverrideType OverrideType { get; set; }
        
        /// <summary>
        /// Version of the resource.
        /// </summary>
        [Column("version")]
        public string Version { get; set; }

        /// <summary>
        /// Indicates type of identifier to lookup resource.
        /// </summary>
        [Column("resource_identifier_type")]
        public ResourceIdentifierType? ResourceIdentifierType { get; set; }

        /// <summary>
        /// Represents the identifier of resource. For app it's the public bundleId or google packageId, for profile it's ProfileIdentifier etc.
        /// </summary>
        [Column("resource_identifier_value")]
        public string ResourceIdentifierValue { get; set; }

        /// <summary>
        /// Represent the created time of a record.
        /// </summary>
        [Column("created_time")]
        public DateTime? CreatedTime { get; set; }

        /// <summary>
        /// Represent the last modified time of a record.
        /// </summary>
        [Column("last_modified_time")]
        public DateTime? LastModifiedTime { get; set; }


        /// <summary>
        /// Column to represent the tenant UUID.
        /// </summary>
        [Column("tenant_uuid")]
        public Guid? TenantUuid { get; set; }

        private string actionType;
    }
}
