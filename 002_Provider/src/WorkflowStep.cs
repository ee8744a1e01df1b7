/*
 * Row for a single step of a workflow. The step's resource, children, parameters, next step,
 * retries and catches are stored as strings, alongside an end flag, a scope, a timeout in whole
 * seconds and a time window policy name.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public partial class WorkflowStep
    {
        public WorkflowStep()
        {
            // Starting with an empty set lets statuses be attached to a new step without a null
            // check.
            this.WorkflowStepStatuses = new HashSet<WorkflowStepStatus>();
        }

        public string Uuid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string WorkflowUuid { get; set; }
        public string Resource { get; set; }
        public string Children { get; set; }
        public string Parameters { get; set; }
        public string Next { get; set; }
        public bool End { get; set; }
        public string Scope { get; set; }
        public string Retries { get; set; }
        public string Catches { get; set; }
        public long TimeoutSeconds { get; set; }
        public string TimeWindowPolicy { get; set; }

        /// <summary>
        /// Virtual, like the status collection, so Entity Framework can supply related rows through
        /// a proxy.
        /// </summary>
        public virtual Workflow Workflow { get; set; }
        public virtual ICollection<WorkflowStepStatus> WorkflowStepStatuses { get; set; }
    }
}
