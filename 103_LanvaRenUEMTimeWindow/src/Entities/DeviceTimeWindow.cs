using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Device model for changes made to Time Windows.
/// Note: This model is view-only and not used for processing Time Windows in API
/// Note: Do not modify the Device Model. Modifications may result in an unexpected SDK behavior
/// </summary>
[DataContract]
public class DeviceTimeWindow
{
    [DataMember(Name = "uuid")] public Guid TimeWindowUuid { get; set; }

    [DataMember(Name = "organization_group_uuid")]
    public Guid OrganizationGroupUuid { get; set; }

    [DataMember(Name = "name")] public string? Name { get; set; }

    [DataMember(Name = "description")] public string? Description { get; set; }

    [DataMember(Name = "version")] public string? Version { get; set; }

    [DataMember(Name = "type")] public TimeWindowType Type { get; set; } = TimeWindowType.BusinessHours;

    /// <summary>
    /// Local evaluates schedules against device-local time. Any other value, including Unknown,
    /// takes the UTC path.
    /// </summary>
    [DataMember(Name = "time_zone")] public TimeWindowTimeZone TimeZone { get; set; } = TimeWindowTimeZone.Local;

    /// <summary>
    /// Only one schedule needs to match for the window to count as active.
    /// </summary>
    [DataMember(Name = "schedules")] public ICollection<BaseSchedule> Schedules { get; set; } = new List<BaseSchedule>();

    /// <summary>
    /// An inactive window is skipped during evaluation but is still counted as existing.
    /// </summary>
    [DataMember(Name = "is_active")] public bool IsActive { get; set; } = true;

    [DataMember(Name = "last_updated_on")] public DateTime LastUpdatedOn { get; set; } = DateTime.Now;
}
