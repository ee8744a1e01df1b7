using System.Diagnostics.CodeAnalysis;
using System.Linq;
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

    /// <summary>
    /// The version as "major.minor.build", cut to the first <paramref name="fieldCount"/> parts, like <see cref="System.Version.ToString(int)"/>.
    /// </summary>
    public string ToString(int fieldCount)
    {
        return string.Join(".", new[] { MajorVersion ?? "0", MinorVersion ?? "0", BuildNumber ?? "0" }.Take(fieldCount));
    }
}
