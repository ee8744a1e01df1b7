/*
 * Gives the reasons attached to an action status in V3 events, converted to and from JSON as each
 * member's EnumMember string through StringEnumConverter. It drops V2's VPP_LICENSE_AVAILABLE and
 * adds BULK_ACTION_PROTECTION, NO_OPERATION and two ACTION_REMOVED_DUE_TO reasons. As a result,
 * only UNKNOWN and VPP_LICENSE_NOT_AVAILABLE keep the same number as in ActionStatusReasonV2.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActionStatusReasonV3
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "VPP_LICENSE_NOT_AVAILABLE")]
        VPPLICENSENOTAVAILABLE = 2,

        [EnumMember(Value = "VPP_USER_NOT_ASSOCIATED")]
        VPPUSERNOTASSOCIATED = 3,

        [EnumMember(Value = "DEPENDENT_RESOURCE_NOT_INSTALLED")]
        DEPENDENTRESOURCENOTINSTALLED = 4,

        [EnumMember(Value = "RELAY_SERVER_SEEDING_IN_PROGRESS")]
        RELAYSERVERSEEDINGINPROGRESS = 5,

        [EnumMember(Value = "RELAY_SERVER_SEEDING_PENDING")]
        RELAYSERVERSEEDINGPENDING = 6,

        [EnumMember(Value = "HUB_NOT_AVAILABLE")]
        HUBNOTAVAILABLE = 7,

        /// <summary>
        /// BULK_ACTION_PROTECTION and NO_OPERATION have no same-named member in
        /// ActionStatusReasonV2, so a name-based mapping to V2 finds nothing for them.
        /// </summary>
        [EnumMember(Value = "BULK_ACTION_PROTECTION")]
        BULKACTIONPROTECTION = 8,

        [EnumMember(Value = "NO_OPERATION")]
        NOOPERATION = 9,

        [EnumMember(Value = "REMOVE_ACTION_BLOCKED")]
        REMOVEACTIONBLOCKED = 10,

        [EnumMember(Value = "NOT_NOW")]
        NOTNOW = 11,

        [EnumMember(Value = "ACTION_PROCESSING_ERRORED")]
        ACTIONPROCESSINGERRORED = 12,

        [EnumMember(Value = "ACTION_FORMAT_ERROR")]
        ACTIONFORMATERROR = 13,

        /// <summary>
        /// V3 spells this reason PERMANENT_RESOURCE_ASSIGNMENT_BLOCK_PRESENT, whereas V2 uses
        /// PERMANENT_RESOURCE_BLOCK_PRESENT. The two strings do not match when mapping by name.
        /// </summary>
        [EnumMember(Value = "PERMANENT_RESOURCE_ASSIGNMENT_BLOCK_PRESENT")]
        PERMANENTRESOURCEASSIGNMENTBLOCKPRESENT = 14,

        [EnumMember(Value = "NEW_SESSION_STARTED")]
        NEWSESSIONSTARTED = 15,

        [EnumMember(Value = "DEVICE_WLAN_MAC_RESOLUTION_FAILED")]
        DEVICEWLANMACRESOLUTIONFAILED = 16,

        /// <summary>
        /// After the two ACTION_REMOVED_DUE_TO values at 17 and 18, the shared reasons run three
        /// above their V2 numbers. RESOURCE_ASSIGNED, for example, is 20 here and 17 in V2.
        /// </summary>
        [EnumMember(Value = "ACTION_REMOVED_DUE_TO_FORCE_SYNC")]
        ACTIONREMOVEDDUETOFORCESYNC = 17,

        [EnumMember(Value = "ACTION_REMOVED_DUE_TO_OVERRIDE_DELETE_API_CALL")]
        ACTIONREMOVEDDUETOOVERRIDEDELETEAPICALL = 18,

        [EnumMember(Value = "DEPENDENT_CERTIFICATE_INSTALLED")]
        DEPENDENTCERTIFICATEINSTALLED = 19,

        [EnumMember(Value = "RESOURCE_ASSIGNED")]
        RESOURCEASSIGNED = 20,

        [EnumMember(Value = "RESOURCE_VERSION_CHANGED")]
        RESOURCEVERSIONCHANGED = 21,

        [EnumMember(Value = "RESOURCE_ASSIGNMENT_REMOVED")]
        RESOURCEASSIGNMENTREMOVED = 22,

        [EnumMember(Value = "INSTALL_RETRY_REQUIRED")]
        INSTALLRETRYREQUIRED = 23,

        [EnumMember(Value = "RESOURCE_CONFIGURATION_CHANGED")]
        RESOURCECONFIGURATIONCHANGED = 24,

        [EnumMember(Value = "RESOURCE_REMOVAL_REQUIRED")]
        RESOURCEREMOVALREQUIRED = 25,

        [EnumMember(Value = "ADP_CHANGED")]
        ADPCHANGED = 26,

        [EnumMember(Value = "REASON_UNDETERMINED")]
        REASONUNDETERMINED = 27,

        /// <summary>
        /// RETRY_DELIVERY_AFTER_NOT_NOW is 28 here and 25 in V2. The JSON text is the same in both,
        /// so payloads match even though the integers do not.
        /// </summary>
        [EnumMember(Value = "RETRY_DELIVERY_AFTER_NOT_NOW")]
        RETRYDELIVERYAFTERNOTNOW = 28
    }
}
