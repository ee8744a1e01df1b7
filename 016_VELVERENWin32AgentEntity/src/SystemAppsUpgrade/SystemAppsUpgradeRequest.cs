/*
 * Request that lists installed system apps under the JSON key installed_system_apps.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class SystemAppsUpgradeRequest
    {
        [JsonProperty("installed_system_apps")]
        public List<InstalledSystemAppDetails> InstalledSystemApps { get; set; }
    }
}
