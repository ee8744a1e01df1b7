/*
 * Gives the kind of actor as a JSON string. Besides UNKNOWN, ADMIN (sent as "ADMIN") is the only
 * member.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActorType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "ADMIN")]
        ADMIN = 2
    }
}
