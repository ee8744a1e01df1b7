/*
 * Declares two enums that Newtonsoft.Json writes as strings; UserIdentityName uses member names,
 * while AuthenticationTypeV1Model starts at 1, leaving zero unnamed.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserIdentityName
    {
        Unknown,
        ObjectGUID,
        SID,
        UPN,
        SamAccountName,
        UserName,
        Password,
        AccessToken,
        ExternalId,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AuthenticationTypeV1Model
    {
        [EnumMember(Value = "CREDENTIAL")]
        CREDENTIAL = 1,
        /// <summary>
        /// Takes value 2 and goes on the wire as NON_CREDENTIAL, not as its member name.
        /// </summary>
        [EnumMember(Value = "NON_CREDENTIAL")]
        NONCREDENTIAL,
        [EnumMember(Value = "VIDM")]
        VIDM
    }
}
