/*
 * Enrollment details read from JSON; DeviceUrl is filled from the "AnchorUrl" key, and the other
 * two from keys that match their names.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json
{
    public class RegistrationDetails
    {
        [JsonProperty("AnchorUrl")]
        public string DeviceUrl { get; set; }

        [JsonProperty("IsEnrolled")]
        public bool IsEnrolled { get; set; }

        [JsonProperty("TenantId")]
        public string TenantId { get; set; }
    }
}
