/*
 * Carries an applied and a submitted BIOS password, mapped to snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceManagementResources
{
    public class BiosPasswordRequest
    {
        [JsonProperty("applied_password")]
        public string AppliedPassword { get; set; }

        [JsonProperty("submitted_password")]
        public string SubmittedPassword { get; set; }
    }
}
