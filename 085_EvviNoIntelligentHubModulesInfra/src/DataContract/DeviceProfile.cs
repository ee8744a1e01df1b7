/*
 * One device profile: its identity and description, a display version string, and integer current
 * and installed version values, plus install status and assignment type as strings.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class DeviceProfile
    {
        [JsonProperty("profileId")]
        public string ProfileId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("currentVersion")]
        public string CurrentVersion { get; set; }

        [JsonProperty("currentVersionValue")]
        public int CurrentVersionValue { get; set; }

        /// <summary>
        /// Falls back to zero when the JSON lacks installedVersionValue.
        /// </summary>
        [JsonProperty("installedVersionValue")]
        public int InstalledVersionValue { get; set; }

        [JsonProperty("installStatus")]
        public string InstallStatus { get; set; }

        [JsonProperty("assignmentType")]
        public string AssignmentType { get; set; }
	}
}
