/*
 * Holds a status change request for one admin action, and the before-and-after result of applying
 * that change. The constructor copies the action uuid and keeps the request's status and reason as
 * their ToString text.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    public class AdminActionUpdateStatusModel
    {
        /// <summary>
        /// actionStatusRequest must be non-null; its status and reason become strings, so later
        /// code compares text, not enum values.
        /// </summary>
        public AdminActionUpdateStatusModel(ActionStatusRequest actionStatusRequest)
        {
            Uuid = actionStatusRequest.ActionUuid;
            Status = actionStatusRequest.ActionStatus.ToString();
            StatusReason = actionStatusRequest.ActionStatusReason.ToString();
        }

        public Guid Uuid { get; set; }
        public string Status { get; set; }
        public string StatusReason { get; set; }
    }

    public class AdminActionUpdateStatusResult
    {
        public Guid Uuid { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid TenantUuid { get; set; }
        public AdminActionType ActionType { get; set; }
        public ActionStatus OldStatus { get; set; }
        public string OldStatusReason { get; set; }
        public ActionStatus NewStatus { get; set; }
        public string NewStatusReason { get; set; }
        public string OldStatusReasonDescription { get; set; }
        public string NewStatusReasonDescription { get; set; }
        /// <summary>
        /// Nullable, so a result can report success, failure or not yet known.
        /// </summary>
        public bool? UpdateSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public AuditContext Audit { get; set; }
    }
}
