using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Registers this app's push channel with the notification service.
    /// </summary>
    public class NotificationPayload
    {
        [JsonProperty(PropertyName = "application_name")]
        public string ApplicationName { get; set; }

        [JsonProperty(PropertyName = "device_id")]
        public string DeviceUdid { get; set; }

        [JsonProperty(PropertyName = "push_token")]
        public string PushToken { get; set; }
    }
}
