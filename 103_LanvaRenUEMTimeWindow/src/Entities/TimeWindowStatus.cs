/*
 * Sync status record for one window, keyed by window uuid and version string. A status string that
 * fails to parse deserializes as Unknown through that enum's converter.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// TimeWindow status model send to device
/// </summary>
[DataContract]
[Serializable()]
public class TimeWindowStatus
{
    [DataMember(Name = "uuid")]
    public Guid TimeWindowUuid { get; set; }

    [DataMember(Name = "version")]
    public string? Version { get; set; }

    [DataMember(Name = "status")]
    public TimeWindowDeviceStatus Status { get; set; }

    [DataMember(Name = "last_updated_on")]
    public DateTime LastUpdatedOn { get; set; }
}
