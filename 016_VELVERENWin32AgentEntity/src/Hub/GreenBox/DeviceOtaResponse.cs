/*
 * Response carrying a single token under the JSON key "token".
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.Hub.GreenBox
{
    public class DeviceOtaResponse
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
