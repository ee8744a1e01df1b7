/*
 * Classifies resources in the V2 model and is sent in JSON as the EnumMember strings. It includes
 * ALL = 2, which the event enums of the same name lack. From APPS on, each value here is one
 * higher than there; BASELINE, for example, is 17 here and 16 in the event enums.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResourceTypeV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        /// <summary>
        /// ALL taking 2 is what moves APPS to 3. A numeric cast from an event ResourceTypeV2 would
        /// turn event APPS (2) into ALL.
        /// </summary>
        [EnumMember(Value = "ALL")]
        ALL = 2,

        [EnumMember(Value = "APPS")]
        APPS = 3,

        [EnumMember(Value = "WORKFLOWS")]
        WORKFLOWS = 4,

        [EnumMember(Value = "PROFILES")]
        PROFILES = 5,

        [EnumMember(Value = "TIME_WINDOW")]
        TIMEWINDOW = 6,

        [EnumMember(Value = "SCRIPTS")]
        SCRIPTS = 7,

        [EnumMember(Value = "SENSORS")]
        SENSORS = 8,

        [EnumMember(Value = "PROVISIONING_PRODUCT")]
        PROVISIONINGPRODUCT = 9,

        [EnumMember(Value = "UPDATE_POLICY")]
        UPDATEPOLICY = 10,

        [EnumMember(Value = "BOOKS")]
        BOOKS = 11,

        [EnumMember(Value = "OSUPDATE")]
        OSUPDATE = 12,

        [EnumMember(Value = "ASSET")]
        ASSET = 13,

        [EnumMember(Value = "DOMAIN_JOIN_CONFIG")]
        DOMAINJOINCONFIG = 14,

        [EnumMember(Value = "COMPLIANCE_POLICY")]
        COMPLIANCEPOLICY = 15,

        [EnumMember(Value = "TARGETED_SYSTEM_UPDATE")]
        TARGETEDSYSTEMUPDATE = 16,

        [EnumMember(Value = "BASELINE")]
        BASELINE = 17
    }
}
