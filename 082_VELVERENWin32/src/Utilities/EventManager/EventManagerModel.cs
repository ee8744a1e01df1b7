namespace VELVEREN.Win32.Utilities.EventManager
{
    using System;
    using VELVEREN.Win32.Agent.Entity;

    /// <summary>
    /// EventManagerModel to hold the job model to handle the eventmanager
    /// </summary>
    public class EventManagerModel
    {
        /// <summary>
        /// Gets or sets job type
        /// </summary>
        public JobType JobType { get; set; }

        /// <summary>
        /// Gets or sets event type
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// Gets or sets execution time
        /// </summary>
        public DateTime ExecutionTime { get; set; }

        /// <summary>
        /// Gets or sets event data
        /// </summary>
        public string EventData { get; set; }
    }
}
