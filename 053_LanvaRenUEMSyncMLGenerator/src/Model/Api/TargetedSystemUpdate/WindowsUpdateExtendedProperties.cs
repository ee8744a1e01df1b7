/*
 * Windows-specific update settings: the deployment method to run and its policy data, under
 * snake_case JSON names.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class WindowsUpdateExtendedProperties
    {
        [JsonProperty("deployment_method")]
        public DeploymentMethod DeploymentMethod { get; set; }

        [JsonProperty("policy_data")]
        public PolicyData PolicyData { get; set; }
    }
}
