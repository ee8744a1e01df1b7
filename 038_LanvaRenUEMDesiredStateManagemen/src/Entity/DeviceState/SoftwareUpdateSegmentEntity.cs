using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class SoftwareUpdateSegmentEntity
{
    public List<ScheduleOsUpdate> ScheduleOsUpdates { get; set; }

    public List<TargetedSystemUpdate> TargetedSystemUpdates { get; set; }
}
