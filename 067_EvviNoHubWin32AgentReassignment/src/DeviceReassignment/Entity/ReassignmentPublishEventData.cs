using EvviNo.Hub.Common.Enums;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    /// <summary>
    /// Data to be passed to the event pusblisher to report the event to console using event ipc.
    /// </summary>
    public class ReassignmentPublishEventData
    {
        /// <summary>
        /// Is used for setting publish event to console. If this is false then publish event request won't be raised even if event code and message is populated
        /// </summary>
        public bool PublishEventToConsole { get; set; } = false;

        /// <summary>
        /// EventMessage to publish.
        /// </summary>
        public string EventMessageToPublish { get; set; }

        /// <summary>
        /// Error code if any exceptions has occured.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Event Type to publish.
        /// </summary>
        public DeviceEventTypes EventType { get; set; } = DeviceEventTypes.NoEvent;
    }
}
