/*
 * Defines the reasons that can accompany an action status in the V2 model, exchanged as JSON
 * strings rather than numbers. The StringEnumConverter on the type makes Newtonsoft.Json write
 * each member as the text in its EnumMember attribute, so VPPLICENSENOTAVAILABLE travels as
 * "VPP_LICENSE_NOT_AVAILABLE". Numbering starts at 1, so a field left at its default value 0
 * matches no member.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Renaming a member leaves the JSON unchanged as long as its EnumMember value stays the same.
    /// Changing a Value string changes what is sent and what is accepted.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActionStatusReasonV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "VPP_LICENSE_NOT_AVAILABLE")]
        VPPLICENSENOTAVAILABLE = 2,

        [EnumMember(Value = "VPP_LICENSE_AVAILABLE")]
        VPPLICENSEAVAILABLE = 3,

        [EnumMember(Value = "VPP_USER_NOT_ASSOCIATED")]
        VPPUSERNOTASSOCIATED = 4,

        [EnumMember(Value = "DEPENDENT_RESOURCE_NOT_INSTALLED")]
        DEPENDENTRESOURCENOTINSTALLED = 5,

        [EnumMember(Value = "RELAY_SERVER_SEEDING_IN_PROGRESS")]
        RELAYSERVERSEEDINGINPROGRESS = 6,

        [EnumMember(Value = "RELAY_SERVER_SEEDING_PENDING")]
        RELAYSERVERSEEDINGPENDING = 7,

        [EnumMember(Value = "HUB_NOT_AVAILABLE")]
        HUBNOTAVAILABLE = 8,

        /// <summary>
        /// The integers differ from ActionStatusReasonV3 for the same names: NOT_NOW is 9 here and
        /// 11 there. Convert between the two enums by name, not by casting the number.
        /// </summary>
        [EnumMember(Value = "NOT_NOW")]
        NOTNOW = 9,

        [EnumMember(Value = "ACTION_PROCESSING_ERRORED")]
        ACTIONPROCESSINGERRORED = 10,

        [EnumMember(Value = "ACTION_FORMAT_ERROR")]
        ACTIONFORMATERROR = 11,

        [EnumMember(Value = "NEW_SESSION_STARTED")]
        NEWSESSIONSTARTED = 12,

        [EnumMember(Value = "PERMANENT_RESOURCE_BLOCK_PRESENT")]
        PERMANENTRESOURCEBLOCKPRESENT = 13,

        [EnumMember(Value = "REMOVE_ACTION_BLOCKED")]
        REMOVEACTIONBLOCKED = 14,

        [EnumMember(Value = "DEVICE_WLAN_MAC_RESOLUTION_FAILED")]
        DEVICEWLANMACRESOLUTIONFAILED = 15,

        [EnumMember(Value = "DEPENDENT_CERTIFICATE_INSTALLED")]
        DEPENDENTCERTIFICATEINSTALLED = 16,

        [EnumMember(Value = "RESOURCE_ASSIGNED")]
        RESOURCEASSIGNED = 17,

        [EnumMember(Value = "RESOURCE_VERSION_CHANGED")]
        RESOURCEVERSIONCHANGED = 18,

        [EnumMember(Value = "RESOURCE_ASSIGNMENT_REMOVED")]
        RESOURCEASSIGNMENTREMOVED = 19,

        [EnumMember(Value = "INSTALL_RETRY_REQUIRED")]
        INSTALLRETRYREQUIRED = 20,

        [EnumMember(Value = "RESOURCE_CONFIGURATION_CHANGED")]
        RESOURCECONFIGURATIONCHANGED = 21,

        [EnumMember(Value = "RESOURCE_REMOVAL_REQUIRED")]
        RESOURCEREMOVALREQUIRED = 22,

        [EnumMember(Value = "ADP_CHANGED")]
        ADPCHANGED = 23,

        [EnumMember(Value = "REASON_UNDETERMINED")]
        REASONUNDETERMINED = 24,

        /// <summary>
        /// RETRY_DELIVERY_AFTER_NOT_NOW is the last member, at 25. Adding a new reason after it
        /// leaves every existing number as it is.
        /// </summary>
        [EnumMember(Value = "RETRY_DELIVERY_AFTER_NOT_NOW")]
        RETRYDELIVERYAFTERNOTNOW = 25
    }
}
