/*
 * Kinds of server feature entries, written as "ROLE", "ROLE_SERVICE" or "FEATURE" by Newtonsoft
 * and through JsonStringEnumMemberConverter by System.Text.Json. Role is 0, so an unset value
 * reads as Role.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures
{
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(LanvaRen.UEM.Extensions.Json.JsonStringEnumMemberConverter<WindowsServerFeatureType>))]
    public enum WindowsServerFeatureType
    {
        [System.Runtime.Serialization.EnumMember(Value = "ROLE")]
        Role = 0,
        [System.Runtime.Serialization.EnumMember(Value = "ROLE_SERVICE")]
        RoleService = 1,
        [System.Runtime.Serialization.EnumMember(Value = "FEATURE")]
        Feature = 2
    }
}
