using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class AdminAction
    {
        /// <summary>
        /// UUID of action
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// UUID of Device
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// UUID of User
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// UUID of Tenant
        /// </summary>
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// ActionCategory Enum
        /// Specifies whether action is meant for device or resource
        /// </summary>
        public ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Action name
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// action status
        /// </summary>
        public ActionStatus Status { get; set; }

        /// <summary>
        /// Status Reason description used when action status is failed
        /// </summary>
        public ActionStatusReason StatusReason { get; set; }

        /// <summary>
        /// Timestamp of action 
        /// </summary>
        public System.DateTime ModifiedAt { get; set; }

        /// <summary>
        /// metadata associated with the action
        /// </summary>
        public IDictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }
}
