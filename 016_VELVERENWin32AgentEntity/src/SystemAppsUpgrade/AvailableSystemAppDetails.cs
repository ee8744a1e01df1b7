/*
 * An available system app as JSON: an app name from the SystemApplicationName enum, a version
 * string and a download URL.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade
{
    using Newtonsoft.Json;
    using System;

    public class AvailableSystemAppDetails
    {
        [JsonProperty("app_name")]
        public SystemApplicationName AppName { get; set; }

        [JsonProperty("app_version")]
        public String AppVersion { get; set; }

        [JsonProperty("download_url")]
        public string DownloadUrl { get; set; }
    }
}
