namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// Desired state payload received from API
    /// It contains all the necessary fields that need to be acted upon incoming payload
    /// </summary>
    public class DesiredState
    {
        /// <summary>
        /// Gets or sets Workflow to schedule for installation
        /// </summary>
        public IEnumerable<WorkflowResource> NewWorkflow { get; set; }

        /// <summary>
        /// Gets or sets Workflow for changes
        /// </summary>
        public IEnumerable<WorkflowResource> Changed { get; set; }

        /// <summary>
        /// Gets or sets Workflow to obsolete
        /// </summary>
        public IEnumerable<WorkflowResource> Obsolete { get; set; }
    }
}
