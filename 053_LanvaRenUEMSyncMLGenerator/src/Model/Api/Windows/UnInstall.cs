/*
 * Uninstall command block: the shared command settings plus exit code check, success and reboot
 * codes at Order 9 to 11, matching Install without its hash.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class UnInstall : DeploymentMethodCommonProperties
    {
        [JsonProperty("check_exit_code", Order = 9)]
        public bool? CheckExitCode { get; set; }

        [JsonProperty("success_exit_code", Order = 10)]
        public string SuccessExitCode { get; set; }

        [JsonProperty("reboot_exit_code", Order = 11)]
        public string RebootExitCode { get; set; }
    }
}
