/*
 * Says how an actor is identified, by admin name or admin UUID, with each value sent in JSON as
 * its EnumMember string, such as "ADMIN_UUID".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActorIdentifierType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "ADMIN_NAME")]
        ADMINNAME = 2,

        [EnumMember(Value = "ADMIN_UUID")]
        ADMINUUID = 3
    }
}
