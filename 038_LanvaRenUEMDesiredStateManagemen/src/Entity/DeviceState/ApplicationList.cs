using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

public sealed class ApplicationList
{
    [JsonProperty("apps")]
    public List<DeviceApplication> InstalledApps { get; set; }
    
    /// <summary>
    /// List of managed applications
    /// </summary>
    public List<ManagedApplication> ManagedApps { get; set; }

    /// <summary>
    /// List of media assigned to device
    /// </summary>
    public List<ManagedMedia> ManagedMedia { get; set; }

    /// <summary>
    /// Gets or sets the list of application deployment paramters.
    /// </summary>
    public List<InstalledDeploymentPolicy> ApplicationDeploymentParameters { get; set; }
}
