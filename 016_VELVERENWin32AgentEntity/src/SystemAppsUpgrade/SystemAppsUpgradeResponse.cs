/*
 * Response that lists available system apps, each with a version and a download URL.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class SystemAppsUpgradeResponse
    {
        [JsonProperty("available_system_apps")]
        public List<AvailableSystemAppDetails> AvailableSystemApps { get; set; }
    }
}
