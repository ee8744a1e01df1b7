/*
 * Install command block: the shared command settings plus exit code handling and a deployment
 * options hash, written after the inherited properties at Order 9 to 12.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class Install : DeploymentMethodCommonProperties
    {
        [JsonProperty("check_exit_code", Order = 9)]
        public bool? CheckExitCode { get; set; }

        [JsonProperty("success_exit_code", Order = 10)]
        public string SuccessExitCode { get; set; }

        [JsonProperty("reboot_exit_code", Order = 11)]
        public string RebootExitCode { get; set; }

        // Installer generated dict/policydata hash
        [JsonProperty("deployment_options_hash", Order = 12)]
        public string DeploymentOptionsHash { get; set; }
    }
}
