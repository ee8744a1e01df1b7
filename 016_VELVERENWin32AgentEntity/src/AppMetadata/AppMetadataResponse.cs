/*
 * Reply to an app metadata query: a status with a code and a reason, and the app's details, typed
 * from the SyncML generator model, under "app".
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.AppMetadata
{
    public class AppMetadataResponse
    {
        [JsonProperty("status")]
        public AppMetadataStatus Status { get; set; }

        [JsonProperty("app")]
        public LanvaRen.UEM.SyncML.Generator.Model.Api.ApplicationDetails App { get; set; }
    }

    public class AppMetadataStatus
    {
        [JsonProperty("code")]
        public AppStatus Code { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
