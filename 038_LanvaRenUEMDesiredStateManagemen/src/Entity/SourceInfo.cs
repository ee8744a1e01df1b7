/*
 * Holds a source's identifier, name and tag. DataMember and JsonPropertyName map each property to
 * the same lowercase key, so DataContract-aware serializers and System.Text.Json agree.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class SourceInfo
    {
        [DataMember(Name = "identifier")]
        [JsonPropertyName("identifier")]
        public string Identifier { get; set; }

        [DataMember(Name = "name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [DataMember(Name = "tag")]
        [JsonPropertyName("tag")]
        public string Tag { get; set; }
    }
}
