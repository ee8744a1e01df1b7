/*
 * Registration input read from JSON whose keys are flat dotted names such as
 * "device.register.server", not nested objects; only DeviceOwnership uses a plain key, and it
 * holds a number.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json
{
    public class RegistrationInfo
    {
        [JsonProperty("device.register.server")]
        public string Server { get; set; }

        [JsonProperty("device.register.identifiers.emmid")]
        public string EmmId { get; set; }

        [JsonProperty("device.register.identifiers.tenantid")]
        public string TenantId { get; set; }

        [JsonProperty("DeviceOwnership")]
        public int DeviceOwnership { get; set; }

        [JsonProperty("device.register.jwt")]
        public string IdentityToken { get; set; }
    }
}
