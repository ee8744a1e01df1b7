using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DeviceStateOsVersion
{
    [JsonProperty("major_version")]
    public string MajorVersion { get; set; }

    [JsonProperty("minor_version")]
    public string MinorVersion { get; set; }

    [JsonProperty("build_number")]
    public string BuildNumber { get; set; }
}
