namespace EvviNo.Hub.Win32Agent.Workflow.Scheduler
{
    /// <summary>
    /// ScheduleWrapper.
    /// </summary>
    public class ScheduleWrapper
    {
        /// <summary>
        /// Gets or sets the Type name, For deserializing in future.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the schedule message object Body in JSON form.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Gets or sets the trackingId to distinguish and unregister scheduled event.
        /// </summary>
        public int TrackingId { get; set; }
    }
}
