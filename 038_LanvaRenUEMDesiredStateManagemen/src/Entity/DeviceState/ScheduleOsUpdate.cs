using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ScheduleOsUpdate
{
    public Guid UpdateIdentifier { get; set; }

    public string Version { get; set; }
}
