using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Request to register a new device, by QR code, email or text message.
    /// </summary>
    public class RegisterDevice
    {
        /// <summary>
        /// "qrCode", "email" or "textMessage".
        /// </summary>
        [JsonProperty("messageType")]
        public string MessageType { get; set; }

        [JsonProperty("ownershipType")]
        public string OwnershipType { get; set; }

        [JsonProperty("toEmailAddress")]
        public string ToEmailAddress { get; set; }

        [JsonProperty("toPhoneNumber")]
        public string ToPhoneNumber { get; set; }
    }
}
