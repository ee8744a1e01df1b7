/*
 * Global override record with a numeric id, typed device, resource and action enums, and optional
 * source and metadata text.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;

public class GlobalOverrideEntity
{
    public long GlobalOverrideId { get; set; }
    public Guid GlobalOverrideUuid { get; set; }
    public Guid ResourceUuid { get; set; }
    public DeviceType DeviceType { get; set; }
    public ResourceType ResourceType { get; set; }
    public ActionType ActionType { get; set; }
    public string? Source { get; set; }
    public string? Metadata { get; set; }
    public Guid TenantUuid { get; set; }
}
