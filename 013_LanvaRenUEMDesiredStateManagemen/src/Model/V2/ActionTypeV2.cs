/*
 * Names the kinds of action in the V2 model, from INSTALL and REMOVE through CLEAR_CONFIG.
 * Newtonsoft.Json carries them as their EnumMember strings instead of integers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActionTypeV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "INSTALL")]
        INSTALL = 2,

        [EnumMember(Value = "REMOVE")]
        REMOVE = 3,

        /// <summary>
        /// The wire text keeps the underscore, "RE_INSTALL", while the C# member REINSTALL drops
        /// it.
        /// </summary>
        [EnumMember(Value = "RE_INSTALL")]
        REINSTALL = 4,

        [EnumMember(Value = "UPGRADE")]
        UPGRADE = 5,

        [EnumMember(Value = "ENTERPRISE_WIPE")]
        ENTERPRISEWIPE = 6,

        [EnumMember(Value = "BLOCK_OR_REMOVE")]
        BLOCKORREMOVE = 7,

        /// <summary>
        /// NOOP is the C# identifier, and the JSON text is "NO_OP".
        /// </summary>
        [EnumMember(Value = "NO_OP")]
        NOOP = 8,

        [EnumMember(Value = "DECLARATIVE_DEVICE_MANAGEMENT")]
        DECLARATIVEDEVICEMANAGEMENT = 9,

        [EnumMember(Value = "STOP_TRACKING")]
        STOPTRACKING = 10,

        [EnumMember(Value = "CLEAR_CONFIG")]
        CLEARCONFIG = 11
    }
}
