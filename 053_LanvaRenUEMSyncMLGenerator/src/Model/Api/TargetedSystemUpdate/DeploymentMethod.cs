/*
 * Architecture and install context of a targeted system update, both kept as free strings in
 * snake_case JSON.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class DeploymentMethod
    {
        [JsonProperty("architecture")]
        public string Architecture { get; set; }

        [JsonProperty("install_context")]
        public string InstallContext { get; set; }
    }
}
