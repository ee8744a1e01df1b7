/*
 * Describes the outcome of one action status update: the action's identity and descriptive fields,
 * plus before and after values of status, reason and reason description.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus
{
    /// <summary>
    /// Model for Action Status Update Result
    /// </summary>
    public class ActionStatusUpdateResult
    {
        public long ActionId { get; set; }
        public Guid ActionUuid { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid? TenantUuid { get; set; }
        /// <summary>
        /// Nullable, so an unset outcome stays null and is distinct from false; ErrorMessage sits
        /// beside it.
        /// </summary>
        public bool? UpdateSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public ResourceType? ResourceType { get; set; }
        public string ActionType { get; set; }
        /// <summary>
        /// Nullable, like ResourceType and ResourceUuid, so these can stay unset for an action that
        /// has no such value.
        /// </summary>
        public AdminActions.AdminActionType? AdminActionType { get; set; }
        public ActionStatus OldStatus { get; set; }
        public ActionStatus NewStatus { get; set; }
        public ActionStatusReason OldStatusReason { get; set; }
        public ActionStatusReason NewStatusReason { get; set; }
        public string OldStatusReasonDescription { get; set; }
        public string NewStatusReasonDescription { get; set; }
        public IDictionary<string, string> MetaData { get; set; }
        public ActionCategory ActionCategory { get; set; }
        public Guid? ResourceUuid { get; set; }
        public string Target { get; set; }
        public string Source { get; set; }
        public string Sources { get; set; }
        public string Version { get; set; }
        public string Policy { get; set; }
        public DateTime LastModifiedTime { get; set; }
    }
}
