using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ProfileList
{
    public List<InstalledProfile> InstalledProfiles { get; set; }
}
