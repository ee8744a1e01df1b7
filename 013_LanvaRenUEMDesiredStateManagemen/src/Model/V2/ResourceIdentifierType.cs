/*
 * Tells which kind of key identifies a resource: a resource UUID, a bundle identifier or a payload
 * type. The value is written to JSON as the matching EnumMember string.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResourceIdentifierType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "RESOURCE_UUID")]
        RESOURCEUUID = 2,

        [EnumMember(Value = "BUNDLE_IDENTIFIER")]
        BUNDLEIDENTIFIER = 3,

        [EnumMember(Value = "PAYLOAD_TYPE")]
        PAYLOADTYPE = 4
    }
}
