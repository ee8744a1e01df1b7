using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

[Serializable]
[DataContract]
public class ApprovalDetails
{
    /// <summary>
    /// Gets or sets the approved time.
    /// </summary>
    /// <value>The approved time.</value>
    [DataMember(Name = "approved_time")]
    public DateTime ApprovedTime { get; set; }
}
