 /*
  * Holds the Base64-encoded key and value of one server lookup entry, read from its JSON fields.
  */
 namespace EvviNo.Hub.DeviceManagementResources.LookUpValue.Entities
{
    using Newtonsoft.Json;
    public class LookUpValuePayload
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
