using LiteDB;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Core.Model
{
    /// <summary>
    /// Agent setting keyed by Key, so there is one value per key. Null members are left out when
    /// serialized through DataContract.
    /// </summary>
    [DataContract]
    public sealed class AgentSettingModel
    {
        [BsonId]
        [DataMember(Name = "Key", EmitDefaultValue = false)]
        [JsonProperty("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Always kept as text; typed reads parse it in the provider extensions.
        /// </summary>
        [DataMember(Name = "Value", EmitDefaultValue = false)]
        [JsonProperty("Value")]
        public string Value { get; set; }
    }
}
