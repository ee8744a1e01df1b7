/*
 * One installed system app as JSON, with its enum app name and version string.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade
{
    using Newtonsoft.Json;

    public class InstalledSystemAppDetails
    {
        [JsonProperty("app_name")]
        public SystemApplicationName AppName { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
