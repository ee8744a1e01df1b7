/*
 * Wraps a batch of ActionStatusModel entries under the "action_statuses" key; this list is written
 * even when null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus
{
    [DataContract]
    public class ActionStatusUpdateRequest
    {
        [DataMember( Name = "action_statuses" )]
        public List<ActionStatusModel> ActionStatuses { get; set; }
    }
}
