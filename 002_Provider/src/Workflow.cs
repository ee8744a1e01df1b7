/*
 * Row for a workflow definition with its name, type, version, start point and schema version,
 * linked to its per-context statuses and its steps.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public partial class Workflow
    {
        /// <summary>
        /// The navigation collections start as empty sets, so items can be added to a new instance
        /// without a null check.
        /// </summary>
        public Workflow()
        {
            this.WorkflowStatuses = new HashSet<WorkflowStatus>();
            this.WorkflowSteps = new HashSet<WorkflowStep>();
        }

        public string Uuid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
        public string Version { get; set; }
        public string StartAt { get; set; }
        public string SchemaVersion { get; set; }

        /// <summary>
        /// Virtual navigation properties let Entity Framework substitute proxies that load the
        /// related rows.
        /// </summary>
        public virtual ICollection<WorkflowStatus> WorkflowStatuses { get; set; }
        public virtual ICollection<WorkflowStep> WorkflowSteps { get; set; }
    }
}
