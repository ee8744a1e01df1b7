/*
 * Device details as returned in JSON. They cover identity fields such as serial number, UDID, IMEI
 * and Wi-Fi MAC, plus OS version, ownership, encryption state and links.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class DeviceDetails
    {
        [JsonProperty("friendlyName")]
        public string FriendlyName { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }

        [JsonProperty("osVersion")]
        public string OsVersion { get; set; }

        [JsonProperty("ownership")]
        public string Ownership { get; set; }

        [JsonProperty("deviceUdid")]
        public string DeviceUdid { get; set; }

        [JsonProperty("imei")]
        public string Imei { get; set; }

        [JsonProperty("wifiMacAddress")]
        public string WifiMacAddress { get; set; }

        /// <summary>
        /// Nullable, so a missing or null enrollmentDate stays null rather than becoming 0, which
        /// lets callers tell an absent date from a zero one.
        /// </summary>
        [JsonProperty("enrollmentDate")]
        public long? EnrollmentDate { get; set; }

        [JsonProperty("isDataEncrypted")]
        public bool IsDataEncrypted { get; set; }

        [JsonProperty("_links")]
        public Links Links { get; set; }
    }
}
