/*
 * Holds one baseline's installation result under snake_case JSON keys: status, error code and
 * message, and whether a user session was active.
 */
using System;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselineInstallationDetail
    {
        /// <summary>
        /// True when the key is absent from the JSON.
        /// </summary>
        [JsonProperty("active_user_session")]
        [JsonPropertyName("active_user_session")]
        public bool ActiveUserSession { get; set; } = true;

        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public BaselineStatusV2 Status { get; set; }

        /// <summary>
        /// Not nullable, so it reads as 0 when the key is absent.
        /// </summary>
        [JsonProperty("error_code")]
        [JsonPropertyName("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error_message")]
        [JsonPropertyName("error_message")]
        public string ErrorMessage { get; set; }
    }
}
