using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin.Entities
{
    /// <summary>
    /// Domain Join Request Model
    /// </summary>
    public class DomainJoinRequestModel
    {
        /// <summary>
        /// Uem Access Token
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
