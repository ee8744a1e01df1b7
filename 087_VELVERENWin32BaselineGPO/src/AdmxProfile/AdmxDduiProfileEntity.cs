/*
 * Plain data holder that pairs an ADMX profile with its execution context and carries identifying
 * fields: creation time, identifiers, name, a user identifier, version and an optional target.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile;

public class AdmxDduiProfileEntity
{
    public AdmxProfileEntity Profile { get; set; }

    public ProfileExecutionContext ProfileExecutionContext { get; set; }

    public DateTime CreatedTime { get; set; }

    public string Uuid { get; set; }

    public string Name { get; set; }

    public string UserId { get; set; }

    public Guid ProfileUuid { get; set; }

    public string Version { get; set; }

    public int? ProfileTarget { get; set; }
}
