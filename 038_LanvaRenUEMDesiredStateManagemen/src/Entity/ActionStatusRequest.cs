/*
 * Data-contract payload that reports a new status and status reason for the action named by
 * action_uuid. Members are serialized under snake_case names.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class ActionStatusRequest
    {
        [DataMember(Name = "action_uuid")]
        public Guid ActionUuid { get; set; }

        [DataMember(Name = "action_status")]
        public ActionStatus ActionStatus { get; set; }

        [DataMember(Name = "action_status_reason")]
        public ActionStatusReason ActionStatusReason { get; set; }
    }
}
