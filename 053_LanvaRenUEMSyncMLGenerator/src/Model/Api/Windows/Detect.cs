/*
 * Detection command block: type, elevation flag, command line, and whether and which exit code
 * counts as success; nullable flags keep an absent value distinct from false.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class Detect
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("use_elevated_token")]
        public bool? UseElevatedToken { get; set; }

        [JsonProperty("command_line")]
        public string CommandLine { get; set; }

        [JsonProperty("check_exitcode")]
        public bool? CheckExitCode { get; set; }

        [JsonProperty("success_exitcode")]
        public string SuccessExitcode { get; set; }
    }
}
