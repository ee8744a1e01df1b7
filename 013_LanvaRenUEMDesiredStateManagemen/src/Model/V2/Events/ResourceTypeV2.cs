/*
 * Classifies a resource in V2 events, sent in JSON as the EnumMember strings. It shares its name
 * with ResourceTypeV2 in the Model.V2 namespace, which adds ALL = 2 and so moves every later value
 * up by one. For example, APPS is 2 here and 3 there.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResourceTypeV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "APPS")]
        APPS = 2,

        [EnumMember(Value = "WORKFLOWS")]
        WORKFLOWS = 3,

        [EnumMember(Value = "PROFILES")]
        PROFILES = 4,

        [EnumMember(Value = "TIME_WINDOW")]
        TIMEWINDOW = 5,

        [EnumMember(Value = "SCRIPTS")]
        SCRIPTS = 6,

        [EnumMember(Value = "SENSORS")]
        SENSORS = 7,

        [EnumMember(Value = "PROVISIONING_PRODUCT")]
        PROVISIONINGPRODUCT = 8,

        [EnumMember(Value = "UPDATE_POLICY")]
        UPDATEPOLICY = 9,

        [EnumMember(Value = "BOOKS")]
        BOOKS = 10,

        [EnumMember(Value = "OSUPDATE")]
        OSUPDATE = 11,

        [EnumMember(Value = "ASSET")]
        ASSET = 12,

        [EnumMember(Value = "DOMAIN_JOIN_CONFIG")]
        DOMAINJOINCONFIG = 13,

        [EnumMember(Value = "COMPLIANCE_POLICY")]
        COMPLIANCEPOLICY = 14,

        [EnumMember(Value = "TARGETED_SYSTEM_UPDATE")]
        TARGETEDSYSTEMUPDATE = 15,

        /// <summary>
        /// BASELINE = 16 is the highest value here. The Model.V3.Events enum of the same name uses
        /// the same numbering, from UNKNOWN to BASELINE.
        /// </summary>
        [EnumMember(Value = "BASELINE")]
        BASELINE = 16
    }
}
