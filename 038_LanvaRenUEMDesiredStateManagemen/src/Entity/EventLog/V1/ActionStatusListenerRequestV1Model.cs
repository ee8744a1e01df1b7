/*
 * Batch body for action status updates, serialized under actions_status. The list starts out
 * empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog.V1
{
    [DataContract]
    public class ActionStatusListenerRequestV1Model
    {
        [DataMember(Name = "actions_status")]
        public List<ActionStatusListenerV1Model> ActionsStatus { get; set; } = new();
    }
}
