/*
 * Events that can start a workflow; the enum-level converter writes each member by its EnumMember
 * value, for example USER_SWITCH for UserSwitch.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TriggerEvent
    {
        /// <summary>
        /// Members take implicit numbers from 0 in declaration order, so inserting one shifts the
        /// numbers after it wherever they are stored as integers.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        [EnumMember(Value = "LOGIN")]
        Login,

        [EnumMember(Value = "LOGOUT")]
        Logout,

        [EnumMember(Value = "STARTUP")]
        Startup,

        [EnumMember(Value = "USER_SWITCH")]
        UserSwitch,

        [EnumMember(Value = "NETWORK_CHANGE")]
        NetworkChange,

        [EnumMember(Value = "RUN_ON_PUBLISH")]
        RunOnPublish,

        [EnumMember(Value = "RUN_ON_NEW_ENROLLMENT")]
        RunOnNewEnrollment,

        [EnumMember(Value = "RUN_IMMEDIATELY")]
        RunImmediately,

        [EnumMember(Value = "DEVICE_STATE_CHANGE")]
        DeviceStateChange
    }
}
