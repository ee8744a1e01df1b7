using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// LowLevelAction status
    /// </summary>
    public enum ActionStatus
    {
        /// <summary>
        /// Initial status
        /// </summary>
        [EnumMember(Value = "INITIALIZED")]
        INITIALIZED = 0,

        /// <summary>
        /// Action is in progress
        /// </summary>
        [EnumMember(Value = "IN_PROGRESS")]
        IN_PROGRESS = 1,

        /// <summary>
        /// Action is delivered but final status is unknown
        /// </summary>
        [EnumMember(Value = "PROCESSED")]
        PROCESSED = 2,

        /// <summary>
        /// Action has failed
        /// </summary>
        [EnumMember(Value = "FAILED")]
        FAILED = 3,

        /// <summary>
        /// Result of action execution is confirmed through device state update
        /// </summary>
        [EnumMember(Value = "DEVICE_STATE_CONFIRMED")]
        DEVICE_STATE_CONFIRMED = 4,

        /// <summary>
        /// Next planned action is blocked since previous action is still in progress
        /// </summary>
        [EnumMember(Value = "BLOCKED")]
        BLOCKED = 5,

        /// <summary>
        /// Corresponding resource has been removed from device so the device action is no longer applicable
        /// </summary>
        [EnumMember(Value = "ACTION_REMOVED")]
        ACTION_REMOVED = 6,
    }
}
