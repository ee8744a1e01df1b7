/*
 * Lists the source kinds from HUB through SERVICE_REQUEST, numbered 1 to 9. They are sent as the
 * EnumMember strings in JSON.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SourceType
    {
        [EnumMember(Value = "HUB")]
        HUB = 1,
        [EnumMember(Value = "COMPLIANCE")]
        COMPLIANCE = 2,
        [EnumMember(Value = "WORKFLOW")]
        WORKFLOW = 3,
        [EnumMember(Value = "DEVICE_DETAILS_SCREEN")]
        DEVICEDETAILSSCREEN = 4,
        [EnumMember(Value = "DEPLOYMENT_TRACKING_PAGE")]
        DEPLOYMENTTRACKINGPAGE = 5,
        /// <summary>
        /// The member MDMAPI appears in JSON as "MDM_API". The converter writes the string in the
        /// attribute, not the identifier.
        /// </summary>
        [EnumMember(Value = "MDM_API")]
        MDMAPI = 6,
        [EnumMember(Value = "SELF_SERVICE_PORTAL")]
        SELFSERVICEPORTAL = 7,
        [EnumMember(Value = "DEVICE_LIST_VIEW")]
        DEVICELISTVIEW = 8,
        [EnumMember(Value = "SERVICE_REQUEST")]
        SERVICEREQUEST = 9
    }
}
