/*
 * Wire model of the V1 user switch authorization reply, later mapped into
 * UserSwitchAuthorizationResponse.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class UserSwitchAuthorizationV1ResponseModel
    {
        /// <summary>
        /// Json.NET reads the member names from these JsonProperty attributes, not from DataMember.
        /// </summary>
        [JsonProperty("aw_one_time_token")]
        public string AwOneTimeToken { get; set; }

        [JsonProperty("eula_content")]
        public string EulaContent { get; set; }

        [JsonProperty("eula_content_id")]
        public int EulaContentId { get; set; }
    }
}
