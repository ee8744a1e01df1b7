using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Action
{
    /// <summary>
    /// Represents a unified action model that encapsulates information about an action
    /// performed on a device/user/resource, including action details and admin action details(only for ADMIN_ACTION category).
    /// </summary>
    public class UnifiedActionModel
    {
        /// <summary>
        /// Gets or sets the unique identifier of the action.
        /// </summary>
        public long ActionId { get; set; }

        /// <summary>
        /// Gets or sets the UUID of the action.
        /// </summary>
        public Guid ActionUuid { get; set; }

        /// <summary>
        /// Gets or sets the UUID of the user associated with the action.
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Gets or sets the UUID of the device associated with the action.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets the UUID of the tenant associated with the action.
        /// </summary>
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Represents the category of the action (Resource/AdminAction).
        /// </summary>
        public ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Represents the UUID of the resource associated with this action, nullable.
        /// </summary>
        public Guid? ResourceUuid { get; set; }

        /// <summary>
        /// The type of resource associated with the action.
        /// </summary>
        public ResourceType? ResourceType { get; set; }

        /// <summary>
        /// Gets or sets the action performed.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the status of the action.
        /// </summary>
        public ActionStatus? ActionStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the admin action.
        /// </summary>
        public ActionStatus? AdminActionStatus { get; set; }

        /// <summary>
        /// Gets or sets the reason for the status of the action.
        /// </summary>
        public ActionStatusReason? StatusReason { get; set; }

        /// <summary>
        /// Gets or sets the reason for the status of the admin action.
        /// </summary>
        public ActionStatusReason? AdminActionStatusReason { get; set; }

        /// <summary>
        /// Gets or sets the properties associated with the action.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Gets or sets the properties associated with the admin action.
        /// </summary>
        public Dictionary<string, string> AdminActionProperties { get; set; }

        /// <summary>
        /// Gets or sets the last modified time of the action.
        /// </summary>
        public DateTime LastModifiedTime { get; set; }

        /// <summary>
        /// Gets or sets the target associated with the action.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Gets or sets the source of the action.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the sources associated with the action.
        /// </summary>
        public string Sources { get; set; }

        /// <summary>
        /// Gets or sets the version associated with the action.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the policy associated with the action.
        /// </summary>
        public string Policy { get; set; }

        /// <summary>
        /// Gets or sets the boolean value based on the status of the action.
        /// </summary>
        public bool? IsActive { get; set; }

        /// <summary>
        /// Information of what action was executed on the target for the resource and user that initiated action when defined for Admin Action.
        /// </summary>
        public string Audit { get; set; }
    }
}
