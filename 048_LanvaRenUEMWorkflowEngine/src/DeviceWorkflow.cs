using System;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class DeviceWorkflow
    {
        /// <summary>
        /// Gets or sets the device uuid
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets the workflow uuid
        /// </summary>
        public Guid WorkflowUuid { get; set; }
        
        /// <summary>
        /// Gets or sets the status
        /// </summary>
        public WorkflowStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the last updated date
        /// </summary>
        public DateTime LastModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the reported date
        /// </summary>
        public DateTime ReportedAt { get; set; }
    }
}
