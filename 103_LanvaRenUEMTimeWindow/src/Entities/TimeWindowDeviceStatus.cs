using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities
{
    /// <summary>
    /// Sync status of Time Window represented as the state between Target, Device, and Server
    /// </summary>
    [JsonConverter(typeof(FallbackStringEnumConverter<TimeWindowDeviceStatus>), TimeWindowDeviceStatus.Unknown)]
    public enum TimeWindowDeviceStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        // NOT_AVAILABLE: No target version exists because Time Window doesn't exist Or Assignment None
        // Status should be cleared from status response payload
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable,

        // FAILED: error occurred on device side and display error message provided by SDK called by app
        [EnumMember(Value = "FAILED")]
        Failed,

        // UP_TO_DATE: Status is UP_TO_DATE when Version on Device is 
        // equal to matches Version on Server AND 
        // Server Version contains self-assigned flag
        [EnumMember(Value = "UP_TO_DATE")]
        UpToDate,

        // OUTDATED: Status is OUTDATED 
        // when Version on Device is not equal to matches Version on Server AND 
        // Version on Server does not contains self-assigned flag
        [EnumMember(Value = "OUTDATED")]
        Outdated,

        // ACTION_NOT_APPLICABLE: the device reports a Time Window it holds without acting on it
        [EnumMember(Value = "ACTION_NOT_APPLICABLE")]
        ActionNotApplicable
    }
}
