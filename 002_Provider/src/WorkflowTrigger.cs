namespace Provider
{
    /// <summary>
    /// Defines the <see cref="WorkflowTrigger" />.
    /// </summary>
    public class WorkflowTrigger
    {
        /// <summary>
        /// Gets or sets the WorkflowTriggerId.
        /// </summary>
        public long WorkflowTriggerId { get; set; }

        /// <summary>
        /// Gets or sets the ConfigBundleId.
        /// </summary>
        public string ConfigBundleId { get; set; }

        /// <summary>
        /// Gets or sets the TriggerType.
        /// </summary>
        public string TriggerType { get; set; }

        /// <summary>
        /// Gets or sets the EventTriggerValue.
        /// </summary>
        public string EventTriggerValue { get; set; }

        /// <summary>
        /// Gets or sets the SchedulerTriggerValue.
        /// </summary>
        public string SchedulerTriggerValue { get; set; }
    }
}
